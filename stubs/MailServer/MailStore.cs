// STAND-IN: the mail server's mail store, as far as the EWS part calls it. A user is a folder
// <store>/<domain>/<local part>/ and each folder below it is one of the user's mailboxes. The store
// is the folder the environment variable ZALLALIO_MAILSTORE names (./MailStore when unset).
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace EvbeDex.ZallaLio.MailStore
{
    public class Mailman
    {
        private static readonly Mailman _instance = new Mailman();
        private readonly Dictionary<string, User> _users = new Dictionary<string, User>();

        public static Mailman Get()
        {
            return _instance;
        }

        /// <summary>
        /// The store folder, read from ZALLALIO_MAILSTORE on each call.
        /// </summary>
        public static string StorePath
        {
            get { return Path.GetFullPath(Environment.GetEnvironmentVariable("ZALLALIO_MAILSTORE") ?? "MailStore"); }
        }

        /// <summary>
        /// True and the user when the user's folder exists; the same User for the same folder
        /// each time.
        /// </summary>
        public bool GetUser(string email, out User user)
        {
            user = null;
            string[] parts = (email ?? "").ToLowerInvariant().Split('@');
            if (parts.Length != 2 || parts[0].Length == 0 || parts[1].Length == 0)
                return false;
            string folder = Path.Combine(StorePath, parts[1], parts[0]) + Path.DirectorySeparatorChar;
            if (!Directory.Exists(folder))
                return false;
            lock (_users)
            {
                if (!_users.TryGetValue(folder, out user))
                    _users.Add(folder, user = new User(email.ToLowerInvariant(), folder));
            }
            return true;
        }

        public bool GetMailboxManager(string email, out MailboxManager manager)
        {
            User user;
            manager = GetUser(email, out user) ? new MailboxManager(user) : null;
            return manager != null;
        }
    }

    public class User
    {
        public readonly object EWSModLocker = new object();
        public readonly object EWSFolderIDLocker = new object();
        public readonly object EWSSubcriptionLocker = new object();

        public User(string email, string mailboxPath)
        {
            MailboxPath = mailboxPath;
            using (MD5 md5 = MD5.Create())
                Guid = new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(email))).ToString();
        }

        /// <summary>
        /// The user's folder, ending in the directory separator.
        /// </summary>
        public string MailboxPath { get; private set; }

        public string Guid { get; private set; }
    }

    public class MailboxInfo
    {
        /// <summary>
        /// The mailbox's path below the user's folder, with '\' between levels.
        /// </summary>
        public string name;
    }

    public class MailboxManager
    {
        private readonly User _user;

        public MailboxManager(User user)
        {
            _user = user;
        }

        public List<MailboxInfo> MailboxNames
        {
            get
            {
                var names = new List<MailboxInfo>();
                foreach (string folder in Directory.GetDirectories(_user.MailboxPath, "*", SearchOption.AllDirectories))
                    names.Add(new MailboxInfo { name = folder.Substring(_user.MailboxPath.Length).Replace(Path.DirectorySeparatorChar, '\\') });
                return names;
            }
        }
    }

    public delegate void EmailsChangedHandler(string emailAddress, string path, List<uint> uids);
    public delegate void MailboxChangedHandler(string emailAddress, string path);
    public delegate void MailboxRenamedHandler(string emailAddress, string oldName, string newName);

    /// <summary>
    /// The store's events; the mail server raises them with '/' between path levels.
    /// </summary>
    public static class MailStoreEventNotifier
    {
        public static EmailsChangedHandler EmailMessagesDeletedDelegate;
        public static EmailsChangedHandler EmailUpdatedDelegate;
        public static MailboxChangedHandler MailboxDeletedDelegate;
        public static MailboxChangedHandler MailboxCreatedDelegate;
        public static MailboxRenamedHandler MailboxRenamedDelegate;
    }
}
