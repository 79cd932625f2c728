/*
 * Keeps per-user change tracking for a mail synchronization service. Mail store events about
 * messages, folders, contacts, appointments and tasks are appended to binary logs in the user's
 * mailbox directory and mirrored into an in-memory cache entry. The "since" queries answer from
 * memory when it covers the requested time and rescan the log otherwise. Folder paths map to
 * generated IDs through a lowercase-keyed dictionary that is persisted as XML and rewritten on
 * every change. Log reads and appends for one user are serialized on that user's EWSModLocker, and
 * folder-ID file I/O on EWSFolderIDLocker, while a static list of active writers lets shutdown
 * wait for appends.
 */
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.MailStore.Caching;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Threading;
using ZallaLio.Config.ExchangeWebServices;
namespace ZallaLio.EWS
{
    /// <summary>
    /// Holds only static members, so the activeWrites list is shared by all users, while per-user
    /// state lives in cache entries and behind the locks on the User object.
    /// </summary>
    public class ExchangeSyncHelper
    {
        /// <summary>
        /// Holds one entry per AddToModificationsList call in progress, keyed by user GUID.
        /// Duplicates are allowed, so two concurrent writes for one user count twice and each
        /// removal drops one occurrence. The list is guarded by locking the list itself.
        /// </summary>
        private static List<string> activeWrites = new List<string>();

        /// <summary>
        /// Returns the stored event flags of the matching subscription, or 0 when the ID is
        /// unknown, so a caller cannot tell an unknown subscription from one registered with no
        /// flags.
        /// </summary>
        public static int GetSubscriptionEvents(string mailboxPath, string emailAddress, string subscriptionID){
            EWSCacheData data = FetchFromCache(emailAddress);
            // Subscription IDs are compared exactly, and if the list holds the same ID twice the
            // first match wins.
            EWSSubscription sub = data.subscriptionList.Where(s => s.ID == subscriptionID).FirstOrDefault();
            if (sub == null){
                return 0;
            }
            return sub.eventFlags;
        }

        /// <summary>
        /// Maps each folder ID stored in the subscription back to its path by scanning the lookup's
        /// values. An ID with no matching path yields a null element, because the default
        /// KeyValuePair has a null key. An unknown subscription gives an empty array.
        /// </summary>
        public static string[] GetSubscriptionFolders(string mailboxPath, string emailAddress, string subscriptionID){
            EWSCacheData data = FetchFromCache(emailAddress);
            EWSSubscription subscription = data.subscriptionList.Where(s => s.ID == subscriptionID).FirstOrDefault();
            List<string> ids = new List<string>();
            Dictionary<string, string> folderIDS = data.folderIDLookup;
            if (subscription != null){
                foreach (string folderID in subscription.folderIDs)
                    ids.Add(folderIDS.Where(p => p.Value == folderID).FirstOrDefault().Key);
            }
            return ids.ToArray();
        }

        /// <summary>
        /// Rebuilds the subscription list without the given ID under a lock on the cache entry,
        /// replacing the list object rather than removing in place. Returns true even when no
        /// subscription matched, and false only when something throws, such as a failed cache load.
        /// </summary>
        public static bool Unsubscribe(string mailboxPath, string emailAddress, string subscriptionID){
            try {
                var cache = FetchFromCache(emailAddress);
                lock (cache)
                    cache.subscriptionList = cache.subscriptionList.Where(p => p.ID != subscriptionID).ToList();
                return true;
            }
            catch{
                return false;
            }
        }

        /// <summary>
        /// Registers a new subscription in memory only and returns its ID, the Base64 form of a
        /// fresh GUID string: the GUID's 36 ASCII characters give 36 bytes, which encode to 48
        /// characters with no padding. Nothing is written to disk here, so the subscription lasts
        /// only as long as the cache entry.
        /// </summary>
        public static string SubscribeEvents(string mailboxPath, string emailAddress, string[] folderIDs, int eventFlags, int timeout){
            string id = EncodeTo64(Guid.NewGuid().ToString());
            EWSCacheData cache = FetchFromCache(emailAddress);
            // Locks the cache entry itself, the same object Unsubscribe locks, so an add cannot
            // interleave with the list being swapped out.
            lock (cache)
                cache.subscriptionList.Add(new EWSSubscription(){ folderIDs = folderIDs, eventFlags = eventFlags, ID = id, timeout = timeout});
            return id;
        }
        
        /// <summary>
        /// Wires the handlers below to the mail store notifier. Calling it twice attaches each
        /// handler twice, and every event would then be logged twice.
        /// </summary>
        public static void SubscribeToMailStoreEvents(){
            MailStoreEventNotifier.EmailMessagesDeletedDelegate += HandleEmailDeleted;
            MailStoreEventNotifier.EmailUpdatedDelegate += HandleEmailModified;
            MailStoreEventNotifier.MailboxDeletedDelegate += HandleMailboxDeleted;
            MailStoreEventNotifier.MailboxRenamedDelegate += HandleMailboxModified;
            MailStoreEventNotifier.MailboxCreatedDelegate += HandleMailboxCreated;
        }

        /// <summary>
        /// Message deletions become one Delete record per UID in the message log, keyed by the
        /// folder's ID.
        /// </summary>
        public static void HandleEmailDeleted(string emailaddress, string path, List<UInt32> uids){
            if (CacheCheck(emailaddress))
                AddToModificationsList(emailaddress, path.Replace('/', '\\'), uids, EWSModificationType.Delete);
        }

        /// <summary>
        /// Updates become Modify records, which in memory replace any earlier record for the same
        /// UID and folder.
        /// </summary>
        public static void HandleEmailModified(string emailaddress, string path, List<uint> uids){
            if (CacheCheck(emailaddress))
                AddToModificationsList(emailaddress, path.Replace('/', '\\'), uids, EWSModificationType.Modify);
        }

        /// <summary>
        /// Records the folder deletion before dropping its ID entry, because
        /// AddtoFolderModificationsList needs the path to still resolve to an ID. In the reverse
        /// order the deletion would not be logged.
        /// </summary>
        public static void HandleMailboxDeleted(string emailAddress, string path){
            if (CacheCheck(emailAddress)){
                AddtoFolderModificationsList(emailAddress, path.Replace('/', '\\'), EWSModificationType.Delete);
                User user;
                // The returned success flag is ignored here, since CacheCheck has already
                // confirmed the user exists.
                Mailman.Get().GetUser(emailAddress, out user);
                RemoveFolderIDEntry(emailAddress, user.MailboxPath, path.Replace('/', '\\'));
            }
        }

        /// <summary>
        /// Appointment, contact and task deletions are keyed by item GUID rather than folder ID,
        /// and all go to one shared deletion log with a type tag.
        /// </summary>
        public static void OnDeletedAppointments(string emailAddress, List<string> guids){
            if (CacheCheck(emailAddress))
            {
                AddToAppointmentDeletionList(emailAddress, guids);
            }
        }

        public static void OnDeletedContacts(string emailAddress, List<string> guids){
            if (CacheCheck(emailAddress))
            {
                AddToContactDeletionList(emailAddress, guids);
            }
        }

        public static void OnDeletedTask(string emailAddress, string guid){
            if (CacheCheck(emailAddress))
            {
                AddToTaskDeletionList(emailAddress, guid);
            }
        }

        /// <summary>
        /// Creates the ID entry before logging the Add, since the logging step returns early for
        /// paths that have no ID.
        /// </summary>
        public static void HandleMailboxCreated(string emailAddress, string folderPath){
            if (CacheCheck(emailAddress)){
                User user;
                Mailman.Get().GetUser(emailAddress, out user);
                AddNewFolderIDEntry(user.MailboxPath, emailAddress, folderPath.Replace('/', '\\'));
                AddtoFolderModificationsList(emailAddress, folderPath.Replace('/', '\\'), EWSModificationType.Add);
            }
        }

        /// <summary>
        /// Moves the path's ID entry to the new name and logs a Modify under the new path. Any
        /// exception, such as an oldName with no ID entry, is swallowed, and the rename is then
        /// neither mapped nor logged.
        /// </summary>
        public static void HandleMailboxModified(string emailAddress, string oldName, string newName){
            if (CacheCheck(emailAddress)){
                try{
                    User user;
                    Mailman.Get().GetUser(emailAddress, out user);
                    UpdateFolderPath(user.MailboxPath, emailAddress, oldName, newName);
                    AddtoFolderModificationsList(emailAddress, newName.Replace('/', '\\'), EWSModificationType.Modify);
                }
                catch{
                }
            }
        }

        /// <summary>
        /// Appends one record of Int32 type, folder ID string and Int64 binary UTC time to the
        /// folder-change log. Memory keeps at most one entry per folder, the latest, while the file
        /// keeps every record. Empty paths and paths without an ID are ignored.
        /// </summary>
        public static void AddtoFolderModificationsList(string emailAddress, string folderPath, EWSModificationType modType){
            if (string.IsNullOrEmpty(folderPath))
                return;
            User user;
            Mailman.Get().GetUser(emailAddress, out user);
            // Uses the cache fetch backed by GetCacheAccess; when no entry exists it is built from
            // disk just as FetchFromCache would build it.
            var cache = FetchFromCacheNoAccs(emailAddress);
            if (!cache.folderIDLookup.ContainsKey(folderPath.ToLowerInvariant()))
                return;
            DateTime writeTime = DateTime.UtcNow;
            string folderID = cache.folderIDLookup[folderPath.ToLowerInvariant()];
            BinaryWriter writer = null;
            string modifPath = user.MailboxPath + EWSPaths.FolderChangePath;
            lock (user.EWSModLocker)
            {
                try
                {
                    writer = new BinaryWriter(new FileStream(modifPath, FileMode.Append, FileAccess.Write));
                    writer.Write((int)modType);
                    writer.Write(folderID);
                    writer.Write(writeTime.ToBinary());
                    // Removing and re-adding moves the folder's entry to the end, so the list
                    // stays in write order and its first element is the oldest retained change,
                    // which the Since queries rely on.
                    EWSFolderModification existingFolderMod = cache.folderModifications.Where(m => m.folderID == folderID).FirstOrDefault();
                    if (existingFolderMod != null)
                        cache.folderModifications.Remove(existingFolderMod);
                    cache.folderModifications.Add(new EWSFolderModification() { folderID = folderID, modDate = writeTime, modType = modType });
                    // If any write throws, the memory update after it is skipped and the catch
                    // only closes the writer, dropping the exception.
                    writer.Close();
                }
                catch{
                    if (writer != null)
                        writer.Close();
                }
            }
        }

        /// <summary>
        /// Answers from memory when the oldest cached entry is at or before timeSince, and
        /// otherwise, or when memory is empty, scans the whole message log. Example: memory holds
        /// 12:02 and 12:05 and the query is for 12:03; 12:02 &lt;= 12:03, so only 12:05 is returned
        /// from memory. A query for 12:00 reads the log instead.
        /// </summary>
        public static List<EWSModification> GetModificationsSince(string emailAddress, DateTime timeSince){
            List<EWSModification> modifications = new List<EWSModification>();
            EWSCacheData cache = FetchFromCache(emailAddress);
            User user;
            Mailman.Get().GetUser(emailAddress, out user);
            // Memory is read under the lock its appends take.
            lock (user.EWSModLocker){
                if (cache.modifications.Count > 0){
                    // Entries are kept in write order, so First is the oldest retained record.
                    EWSModification mod = cache.modifications.First();
                    if (mod.modDate <= timeSince) {
                        // The >= filter means a record written exactly at timeSince is returned.
                        modifications.AddRange(cache.modifications.Where(m => m.modDate >= timeSince));
                    }
                    else
                        modifications = FromModificationsFile(emailAddress, timeSince);
                }
                else 
                    modifications = FromModificationsFile(emailAddress, timeSince);
            }
                
            return modifications;
        }

        /// <summary>
        /// Appends one record per GUID: the GUID string, the binary UTC time, then the tag
        /// "CONTACT". All GUIDs in one call share a timestamp. Unlike the modification lists,
        /// deletions are never deduplicated in memory.
        /// </summary>
        public static void AddToContactDeletionList(string emailAddress, List<string> guids){
            User user;
            Mailman.Get().GetUser(emailAddress, out user);
            EWSCacheData cache = FetchFromCacheNoAccs(emailAddress);
            DateTime deletionTime = DateTime.UtcNow;
            string filePath = user.MailboxPath + EWSPaths.ContactsTaskDeletionPath;
            BinaryWriter writer = null;
            lock (user.EWSModLocker)
            {
                try{
                    writer = new BinaryWriter(new FileStream(filePath, FileMode.Append, FileAccess.Write));
                    foreach (string guid in guids){
                        writer.Write(guid);
                        writer.Write(deletionTime.ToBinary());
                        writer.Write("CONTACT");
                        cache.contactTaskDeletions.Add(new EWSContactTaskDeletion() { GUID = guid, deletionTime = deletionTime, type = "CONTACT" });
                    }
                    writer.Close();
                }
                catch{
                    if (writer != null)
                        writer.Close();
                }
            }
        }

        /// <summary>
        /// Uses the same record layout as contact deletions with the tag "APPOINTMENT", written to
        /// the same shared deletion log, so one file holds all three kinds.
        /// </summary>
        public static void AddToAppointmentDeletionList(string emailAddress, List<string> guids){
            User user;
            Mailman.Get().GetUser(emailAddress, out user);
            EWSCacheData cache = FetchFromCacheNoAccs(emailAddress);
            DateTime deletionTime = DateTime.UtcNow;
            string filePath = user.MailboxPath + EWSPaths.ContactsTaskDeletionPath;
            BinaryWriter writer = null;
            lock (user.EWSModLocker)
            {
                try
                {
                    writer = new BinaryWriter(new FileStream(filePath, FileMode.Append, FileAccess.Write));
                    foreach (string guid in guids){
                        writer.Write(guid);
                        writer.Write(deletionTime.ToBinary());
                        writer.Write("APPOINTMENT");
                        cache.contactTaskDeletions.Add(new EWSContactTaskDeletion() { GUID = guid, deletionTime = deletionTime, type = "APPOINTMENT" });
                    }
                    writer.Close();
                }
                catch{
                    if (writer != null)
                        writer.Close();
                }
            }
        }

        /// <summary>
        /// Single-GUID form tagged "TASK"; its record layout matches the other deletion writers, so
        /// FromContactTaskDeletionFile can read them all.
        /// </summary>
        public static void AddToTaskDeletionList(string emailAddress, string guid){
            User user;
            Mailman.Get().GetUser(emailAddress, out user);
            EWSCacheData cache = FetchFromCacheNoAccs(emailAddress);
            DateTime deletionTime = DateTime.UtcNow;
            string filePath = user.MailboxPath + EWSPaths.ContactsTaskDeletionPath;
            BinaryWriter writer = null;
            lock (user.EWSModLocker){
                try{
                    writer = new BinaryWriter(new FileStream(filePath, FileMode.Append, FileAccess.Write));
                    writer.Write(guid);
                    writer.Write(deletionTime.ToBinary());
                    writer.Write("TASK");
                    cache.contactTaskDeletions.Add(new EWSContactTaskDeletion() { GUID = guid, deletionTime = deletionTime, type = "TASK" });
                    writer.Close();
                }
                catch{
                    if (writer != null)
                        writer.Close();
                }
            }
        }

        /// <summary>
        /// Memory is enough when the oldest cached entry is strictly before timeSince. Otherwise, or
        /// when memory is empty, as after a cache rebuild, the file is scanned.
        /// </summary>
        public static List<EWSContactTaskDeletion> GetTaskDeletionsSince(string emailAddress, DateTime timeSince){
            List<EWSContactTaskDeletion> deletions = new List<EWSContactTaskDeletion>();
            EWSCacheData cache = FetchFromCache(emailAddress);
            User user;
            Mailman.Get().GetUser(emailAddress, out user);
            lock (user.EWSModLocker){
                if (cache.contactTaskDeletions.Count > 0){
                    // The comparison is strict, so a first entry exactly at timeSince sends the
                    // query to the file, whereas GetModificationsSince accepts equality. The
                    // choice ignores type, so the oldest entry of any kind decides whether memory
                    // is used.
                    if (cache.contactTaskDeletions.First().deletionTime < timeSince){
                        deletions.AddRange(cache.contactTaskDeletions.Where(m => m.deletionTime >= timeSince && m.type == "TASK"));
                    }
                    else
                        deletions = FromContactTaskDeletionFile(emailAddress, timeSince, "TASK");
                }
                else
                    deletions = FromContactTaskDeletionFile(emailAddress, timeSince, "TASK");
            }
            return deletions;
        }

        /// <summary>
        /// Uses the same memory-or-file selection as GetTaskDeletionsSince, filtered on the
        /// "APPOINTMENT" tag.
        /// </summary>
        public static List<EWSContactTaskDeletion> GetAppointmentDeletionsSince(string emailAddress, DateTime timeSince){
            List<EWSContactTaskDeletion> deletions = new List<EWSContactTaskDeletion>();
            EWSCacheData cache = FetchFromCache(emailAddress);
            User user;
            Mailman.Get().GetUser(emailAddress, out user);
            lock (user.EWSModLocker){
                if (cache.contactTaskDeletions.Count > 0){
                    if (cache.contactTaskDeletions.First().deletionTime < timeSince){
                        deletions.AddRange(cache.contactTaskDeletions.Where(m => m.deletionTime >= timeSince && m.type == "APPOINTMENT"));
                    }
                    else
                        deletions = FromContactTaskDeletionFile(emailAddress, timeSince, "APPOINTMENT");
                }
                else
                    deletions = FromContactTaskDeletionFile(emailAddress, timeSince, "APPOINTMENT");
            }
            return deletions;
        }

        /// <summary>
        /// Uses the same memory-or-file selection as GetTaskDeletionsSince, filtered on the
        /// "CONTACT" tag.
        /// </summary>
        public static List<EWSContactTaskDeletion> GetContactDeletionsSince(string emailAddress, DateTime timeSince){
            List<EWSContactTaskDeletion> deletions = new List<EWSContactTaskDeletion>();
            EWSCacheData cache = FetchFromCache(emailAddress);
            User user;
            Mailman.Get().GetUser(emailAddress, out user);
            lock (user.EWSModLocker){
                if (cache.contactTaskDeletions.Count > 0){
                    if (cache.contactTaskDeletions.First().deletionTime < timeSince) {
                        deletions.AddRange(cache.contactTaskDeletions.Where(m => m.deletionTime >= timeSince && m.type == "CONTACT"));
                    }
                    else
                        deletions = FromContactTaskDeletionFile(emailAddress, timeSince, "CONTACT");
                }
                else
                    deletions = FromContactTaskDeletionFile(emailAddress, timeSince, "CONTACT");
            }
            return deletions;
        }

        /// <summary>
        /// Reads the shared deletion log front to back, keeping records of the requested type at or
        /// after timeSince. A missing file yields an empty list. A read error ends the scan but
        /// keeps the records already collected.
        /// </summary>
        private static List<EWSContactTaskDeletion> FromContactTaskDeletionFile(string emailAddress, DateTime timeSince, string type){
            List<EWSContactTaskDeletion> deletions = new List<EWSContactTaskDeletion>();
            User user;
            Mailman.Get().GetUser(emailAddress, out user);
            string modifPath = user.MailboxPath + EWSPaths.ContactsTaskDeletionPath;
            if (File.Exists(modifPath)){
                lock (user.EWSModLocker)
                {
                    BinaryReader reader = null;
                    string guid;
                    DateTime deletionTime;
                    string deleteType;
                    try{
                        reader = new BinaryReader(new FileStream(modifPath, FileMode.Open, FileAccess.Read));
                        // PeekChar returns -1 at end of stream. Each pass must consume exactly one
                        // full record in the order the writers used (string, Int64, string), or
                        // later fields are misread.
                        while (reader.PeekChar() != -1){
                            guid = reader.ReadString();
                            // DateTime.FromBinary restores the Kind that ToBinary stored, so UTC
                            // times written by the appenders compare correctly against a UTC
                            // timeSince.
                            deletionTime = DateTime.FromBinary(reader.ReadInt64());
                            deleteType = reader.ReadString();
                            if (deletionTime >= timeSince && deleteType == type)
                                deletions.Add(new EWSContactTaskDeletion() { GUID = guid, deletionTime = deletionTime, type = type });
                        }
                        reader.Close();
                    }
                    catch{
                        if (reader != null)
                            reader.Close();
                    }
                }

            }
            return deletions;
        }

        /// <summary>
        /// The file is read when the in-memory list is empty, as in a cold cache, or when the oldest
        /// cached entry is at or after timeSince.
        /// </summary>
        public static List<EWSFolderModification> GetFolderModificationsSince(string emailAddress, DateTime timeSince){
            List<EWSFolderModification> folderMods = new List<EWSFolderModification>();
            EWSCacheData cache = FetchFromCache(emailAddress);
            User user;
            Mailman.Get().GetUser(emailAddress, out user);
            lock (user.EWSModLocker){
                if (cache.folderModifications.Count > 0){
                    // The comparison is strict as in the deletion queries, so a folder entry
                    // exactly at timeSince sends the query to the file.
                    if (cache.folderModifications.First().modDate < timeSince) {
                        folderMods.AddRange(cache.folderModifications.Where(m => m.modDate >= timeSince));
                    }
                    else
                        folderMods = FromFolderModificationFile(emailAddress, timeSince);
                }
                else
                    folderMods = FromFolderModificationFile(emailAddress, timeSince);
            }
            return folderMods;
        }

        /// <summary>
        /// Scans the message log for records at or after timeSince, each laid out as Int32 type,
        /// folder ID string, UInt32 UID and Int64 binary time. Unlike memory, it returns every
        /// matching record, including several for the same UID. A missing file gives an empty list,
        /// and a read error keeps what was already read.
        /// </summary>
        public static List<EWSModification> FromModificationsFile(string emailAddress, DateTime timeSince){
            User user;
            Mailman.Get().GetUser(emailAddress, out user);
            List<EWSModification> modifications = new List<EWSModification>();
            string modifPath = user.MailboxPath + EWSPaths.ModificationsPath;
            if (File.Exists(modifPath)){
                lock (user.EWSModLocker)
                {
                    BinaryReader modifReader = null;
                    string folderID;
                    EWSModificationType modType;
                    uint uid;
                    DateTime modDate;
                    try{
                        modifReader = new BinaryReader(new FileStream(modifPath, FileMode.Open, FileAccess.Read));
                        while (modifReader.PeekChar() != -1){
                            modType = (EWSModificationType)modifReader.ReadInt32();
                            folderID = modifReader.ReadString();
                            uid = modifReader.ReadUInt32();
                            modDate = DateTime.FromBinary(modifReader.ReadInt64());
                            if (modDate >= timeSince)
                                modifications.Add(new EWSModification() { modDate = modDate, modType = modType, uid = uid, folderID = folderID });
                        }
                        modifReader.Close();
                    }
                    catch{
                        if (modifReader != null)
                            modifReader.Close();
                    }
                }
            }
            return modifications;
        }

        /// <summary>
        /// Scans the folder-change log, whose records are Int32 type, folder ID string and Int64
        /// binary time. Filtering and error handling match FromModificationsFile.
        /// </summary>
        public static List<EWSFolderModification> FromFolderModificationFile(string emailAddress, DateTime timeSince){
            List<EWSFolderModification> folderMods = new List<EWSFolderModification>();
            User user;
            Mailman.Get().GetUser(emailAddress, out user);
            string modifPath = user.MailboxPath + EWSPaths.FolderChangePath;
            if (File.Exists(modifPath)){
                lock (user.EWSModLocker){
                    BinaryReader modifReader = null;
                    EWSModificationType modType;
                    DateTime modDate;
                    string folderID;
                    try{
                        modifReader = new BinaryReader(new FileStream(modifPath, FileMode.Open, FileAccess.Read));
                        while (modifReader.PeekChar() != -1){
                            modType = (EWSModificationType)modifReader.ReadInt32();
                            folderID = modifReader.ReadString();
                            modDate = DateTime.FromBinary(modifReader.ReadInt64());
                            if (modDate >= timeSince)
                                folderMods.Add(new EWSFolderModification() { folderID = folderID, modType = modType, modDate = modDate });
                        }
                        modifReader.Close();
                    }
                    catch{
                        if (modifReader != null)
                            modifReader.Close();
                    }
                }
            }
            return folderMods;
        }

        /// <summary>
        /// Appends one message record per UID and keeps memory at one entry per UID-and-folder
        /// pair, the newest. The user is marked active for the whole append, including the wait for
        /// EWSModLocker, so CleanupAndKill blocks until it finishes. Empty paths and paths with no
        /// ID return before anything is marked.
        /// </summary>
        public static void AddToModificationsList(string emailAddress, string path, List<UInt32> uids, EWSModificationType modType){
            if (string.IsNullOrEmpty(path))
                return;
            User user;
            Mailman.Get().GetUser(emailAddress, out user);
            EWSCacheData cache = FetchFromCacheNoAccs(emailAddress);
            // Lookup keys are lowercase, so the path is lowercased before the check, and
            // "Inbox\Sent" and "inbox\sent" resolve to the same ID.
            if (!cache.folderIDLookup.ContainsKey(path.ToLowerInvariant()))
                return;
            string folderID = cache.folderIDLookup[path.ToLowerInvariant()];
            string modifPath = user.MailboxPath + EWSPaths.ModificationsPath;
            DateTime writeTime = DateTime.UtcNow;
            // The user is marked outside the lock, so a writer still waiting for the lock already
            // counts as active.
            AddUserToActive(user.Guid);
            BinaryWriter writer = null;
            lock (user.EWSModLocker){
                try{
                    writer = new BinaryWriter(new FileStream(modifPath, FileMode.Append, FileAccess.Write));
                    foreach (uint uid in uids){
                        writer.Write((int)modType);
                        writer.Write(folderID);
                        writer.Write(uid);
                        writer.Write(writeTime.ToBinary());
                        // Matching on both UID and folder ID keeps the same UID in different
                        // folders as separate entries.
                        EWSModification existingMod = cache.modifications.Where(m => m.uid == uid && m.folderID == folderID).FirstOrDefault();
                        if (existingMod != null)
                            cache.modifications.Remove(existingMod);
                        cache.modifications.Add(new EWSModification() { modDate = writeTime, folderID = folderID, modType = modType, uid = uid });
                    }
                    writer.Close();
                }
                catch{
                    if (writer != null)
                        writer.Close();
                }
            }
            // This line is reached even when the append fails, because the catch swallows the
            // exception, so the active mark is always cleared.
            RemoveUserFromActive(user.Guid);
        }

        /// <summary>
        /// Creates an empty message log when none exists; Close releases the handle that
        /// File.Create opens, so later appends can open the file.
        /// </summary>
        public static void CreateSharedModFile(string ownerEmailAddress){
            User user;
            Mailman.Get().GetUser(ownerEmailAddress, out user);
            if (!File.Exists(user.MailboxPath + EWSPaths.ModificationsPath))
                File.Create(user.MailboxPath + EWSPaths.ModificationsPath).Close();
        }

        public static void AddUserToActive(string userGuid){
            lock (activeWrites){
                activeWrites.Add(userGuid);
            }
        }

        public static void RemoveUserFromActive(string userGuid){
            lock (activeWrites){
                activeWrites.Remove(userGuid);
            }
        }

        /// <summary>
        /// Returns true while any user has an append in progress.
        /// </summary>
        public static bool IsWriting(){
            bool isWriting = false;
            lock (activeWrites){
                isWriting = activeWrites.Count > 0;
            }
            return isWriting;
        }

        /// <summary>
        /// Polls every 50 ms until no appends are in progress. It does not stop new appends from
        /// starting afterwards.
        /// </summary>
        public static void CleanupAndKill(){
            while (IsWriting()) { Thread.Sleep(50); }
        }

        /// <summary>
        /// Copied items are logged as Add records for the target folder, with the UID array
        /// converted to the list that AddToModificationsList takes.
        /// </summary>
        public static void AddItemCopiedModification(string emailAddress, string folderPath, uint[] uids){
            if (CacheCheck(emailAddress)){
                AddToModificationsList(emailAddress, folderPath.Replace('/', '\\'), uids.ToList(), EWSModificationType.Add);
            }
        }

        /// <summary>
        /// ASCII encoding covers GUID strings, which contain only hex digits and hyphens.
        /// </summary>
        private static string EncodeTo64(string toEncode){
            byte[] toEncodeAsBytes = System.Text.Encoding.ASCII.GetBytes(toEncode);
            return System.Convert.ToBase64String(toEncodeAsBytes);
        }

        /// <summary>
        /// A newPath that already has an ID leaves the lookup unchanged. Slashes in both paths become
        /// backslashes to match stored keys. A missing oldPath throws KeyNotFoundException before
        /// anything is changed.
        /// </summary>
        public static void UpdateFolderPath(string mailboxPath, string emailAddress, string oldPath, string newPath){
            EWSCacheData cache = FetchFromCache(emailAddress);
            newPath = newPath.Replace("/", "\\");
            if (cache.folderIDLookup.ContainsKey(newPath.ToLowerInvariant()))
                return;
            if (oldPath.Contains('/'))
                oldPath = oldPath.Replace("/", "\\");
            // The ID is read from the old key before anything is added, so a missing old key
            // throws before the lookup changes.
            cache.folderIDLookup.Add(newPath.ToLowerInvariant(), cache.folderIDLookup[oldPath.ToLowerInvariant()]);
            cache.folderIDLookup.Remove(oldPath.ToLowerInvariant());
            // Persists the whole lookup, not just the changed entry.
            SaveFolderIDS(emailAddress, cache.folderIDLookup);
        }

        /// <summary>
        /// Drops a path's ID entry and rewrites the file, while an unknown path returns without
        /// writing. Only case is normalized here, so the caller must pass the backslash form.
        /// </summary>
        public static void RemoveFolderIDEntry(string emailAddress, string mailboxPath, string path){
            path = path.ToLowerInvariant();
            EWSCacheData cache = FetchFromCache(emailAddress);
            if (!cache.folderIDLookup.ContainsKey(path))
                return;
            cache.folderIDLookup.Remove(path);
            SaveFolderIDS(emailAddress, cache.folderIDLookup);
        }

        /// <summary>
        /// Returns every known folder ID in the dictionary's enumeration order.
        /// </summary>
        public static string[] ListFolderIDs(string mailboxPath, string emailAddress){
            List<string> ids = new List<string>();
            var cache = FetchFromCache(emailAddress);
            foreach (var fold in cache.folderIDLookup){
                ids.Add(fold.Value);
            }
            return ids.ToArray();
        }

        /// <summary>
        /// Returns the ID for a path, creating one when missing. A public-folder path the caller
        /// has no entry for is resolved against the owner's lookup: for
        /// "publicfoldersroot*\team|drafts" the owner is "team" at the caller's own domain and the
        /// folder is "drafts". The owner's ID for "drafts" is reused, created in the owner's lookup
        /// if needed, and stored under the full path for the caller, so both lookups share one ID.
        /// </summary>
        public static string GetFolderID(string mailboxPath, string emailAddress, string folderPath){
            var cache = FetchFromCache(emailAddress);
            if (!cache.folderIDLookup.ContainsKey(folderPath.ToLowerInvariant()) && folderPath.StartsWith("publicfoldersroot*\\")){
                string ownerUser = folderPath.Replace("publicfoldersroot*\\", "").Split('|')[0];
                string ownerEmail = ownerUser + '@' + emailAddress.Split('@')[1];
                string folderName = folderPath.Split('|')[1];
                var ownerCache = FetchFromCache(ownerEmail);
                string folderPathID = ownerCache.folderIDLookup.ContainsKey(folderName.ToLowerInvariant()) ?
                    ownerCache.folderIDLookup[folderName.ToLowerInvariant()] : AddNewFolderIDEntry("unused", ownerEmail, folderName);    
                AddNewFolderIDEntrySpecific(emailAddress, folderPath, folderPathID);
                return folderPathID;
            }
            if (!cache.folderIDLookup.ContainsKey(folderPath.ToLowerInvariant())){
                // A plain path with no entry gets a fresh ID, stored through
                // AddNewFolderIDEntrySpecific before the lookup below reads it back.
                AddNewFolderIDEntrySpecific(emailAddress, folderPath, EncodeTo64(Guid.NewGuid().ToString()));
            }

            return cache.folderIDLookup[folderPath.ToLowerInvariant()];
        }

        /// <summary>
        /// Replaces the last backslash-separated segment with newFolderName and moves the ID to the
        /// resulting lowercase path; "inbox\old" with "New" becomes "inbox\new". If the new path
        /// already has an entry nothing changes, and a missing old path throws KeyNotFoundException
        /// from the indexer before anything is added.
        /// </summary>
        public static void UpdateFolderIDEntry(string mailboxPath, string emailAddress, string folderPath, string newFolderName){
            var cache = FetchFromCache(emailAddress);
            string[] pathParts = folderPath.Split('\\');
            pathParts[pathParts.Length - 1] = newFolderName;
            string newFolderPath = string.Join("\\", pathParts).ToLowerInvariant();
            if (!cache.folderIDLookup.ContainsKey(newFolderPath.ToLowerInvariant())){
                cache.folderIDLookup.Add(newFolderPath.ToLowerInvariant(), cache.folderIDLookup[folderPath.ToLowerInvariant()]);
                cache.folderIDLookup.Remove(folderPath.ToLowerInvariant());
                SaveFolderIDS(emailAddress, cache.folderIDLookup);
            }
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException when the lowercased path is already present, so
        /// callers check first.
        /// </summary>
        public static void AddNewFolderIDEntrySpecific(string emailAddress, string folderPath, string id){
            var cache = FetchFromCache(emailAddress);
            cache.folderIDLookup.Add(folderPath.ToLowerInvariant(), id);
            SaveFolderIDS(emailAddress, cache.folderIDLookup);
        }

        /// <summary>
        /// Returns the existing ID when the path is known, so repeated calls give the same ID.
        /// Otherwise it stores the new Base64 GUID and rewrites the file.
        /// </summary>
        public static string AddNewFolderIDEntry(string mailboxPath, string emailAddress, string folderPath){
            string id = EncodeTo64(Guid.NewGuid().ToString());
            var cache = FetchFromCache(emailAddress);
            if (cache.folderIDLookup.ContainsKey(folderPath.ToLowerInvariant()))
                return cache.folderIDLookup[folderPath.ToLowerInvariant()];
            cache.folderIDLookup.Add(folderPath.ToLowerInvariant(), id);
            SaveFolderIDS(emailAddress, cache.folderIDLookup);
            return id;
        }

        /// <summary>
        /// Does a reverse lookup by scanning the values. It returns null when no path has that ID,
        /// and the first match in enumeration order if several paths share it.
        /// </summary>
        public static string GetFolderPathFromID(string emailAddress, string folderID){
            EWSCacheData cache = FetchFromCache(emailAddress);
            return cache.folderIDLookup.Where(f => f.Value == folderID).FirstOrDefault().Key;
        }

        /// <summary>
        /// Rewrites the whole XML file from the dictionary: a Mailboxes root with one Mailbox
        /// element per entry carrying Path and ID attributes, with keys lowercased again on output.
        /// Callers pass the full lookup each time.
        /// </summary>
        private static void SaveFolderIDS(string emailAddress, Dictionary<string, string> ewsFolders){
            User user;
            Mailman.Get().GetUser(emailAddress, out user);
            lock (user.EWSFolderIDLocker){
                string path = user.MailboxPath + EWSPaths.FolderIDPath;
                // An XmlTextWriter opened on a path creates or overwrites the file, so the
                // previous contents are replaced as a whole.
                XmlTextWriter writer = new XmlTextWriter(path, System.Text.Encoding.UTF8);
                writer.Formatting = Formatting.Indented;
                writer.WriteStartDocument();
                writer.WriteStartElement("Mailboxes");
                foreach (var folder in ewsFolders){
                    writer.WriteStartElement("Mailbox");
                    writer.WriteStartAttribute("Path");
                    writer.WriteString(folder.Key.ToLowerInvariant());
                    writer.WriteEndAttribute();
                    writer.WriteStartAttribute("ID");
                    writer.WriteString(folder.Value);
                    writer.WriteEndAttribute();
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                writer.WriteEndDocument();
                writer.Close();
            }
        }

        /// <summary>
        /// Builds the path-to-ID dictionary from the XML file, generating the file first when it
        /// does not exist. Element names are matched case-insensitively and paths are lowercased,
        /// as every lookup elsewhere expects. If parsing throws, the entries read so far are
        /// returned.
        /// </summary>
        private static Dictionary<string, string> LoadFolderIDS(string mailboxPath, string emailAddress){
            string path = mailboxPath + EWSPaths.FolderIDPath;
            if (!File.Exists(path))
                GenerateFolderIDS(mailboxPath, emailAddress);
            User user;
            Mailman.Get().GetUser(emailAddress, out user);
            Dictionary<string, string> ewsFolders = new Dictionary<string, string>();
            lock (user.EWSFolderIDLocker){
                XmlTextReader reader = new XmlTextReader(path);
                // Setting XmlResolver to null keeps the reader from resolving external resources
                // referenced by the file.
                reader.XmlResolver = null;
                string id = "";
                string folderPath = "";

                    try{
                        while (reader.Read()){
                            if (reader.NodeType == XmlNodeType.Element && reader.Name.ToLowerInvariant() == "mailbox"){
                                id = reader.GetAttribute("ID");
                                folderPath = reader.GetAttribute("Path").ToLowerInvariant();
                                // Dictionary.Add throws on a repeated path; that exception lands
                                // in the catch and ends loading at that point.
                                ewsFolders.Add(folderPath, id);
                            }
                        }
                        reader.Close();
                    }
                    catch{
                        reader.Close();
                    }

            }
            return ewsFolders;
        }

        /// <summary>
        /// Seeds the ID file with seven fixed keys ending in '*' for the well-known roots, plus one
        /// key per mailbox name from the mailbox manager, each with a fresh Base64 GUID. A mailbox
        /// named "calendar" therefore gets a key distinct from "calendar*".
        /// </summary>
        private static void GenerateFolderIDS(string mailboxPath, string email){
            Mailman mailman = Mailman.Get();
            MailboxManager mboxMgr;
            mailman.GetMailboxManager(email, out mboxMgr);
            Dictionary<string, string> folders = new Dictionary<string, string>();
            folders.Add("root*", EncodeTo64(Guid.NewGuid().ToString()));
            folders.Add("msgfolderroot*", EncodeTo64(Guid.NewGuid().ToString()));
            folders.Add("contacts*", EncodeTo64(Guid.NewGuid().ToString()));
            folders.Add("globaladdresslist*", EncodeTo64(Guid.NewGuid().ToString()));
            folders.Add("publicfoldersroot*", EncodeTo64(Guid.NewGuid().ToString()));
            folders.Add("tasks*", EncodeTo64(Guid.NewGuid().ToString()));
            folders.Add("calendar*", EncodeTo64(Guid.NewGuid().ToString()));
            foreach (MailboxInfo mailbox in mboxMgr.MailboxNames){
                folders.Add(mailbox.name.ToLowerInvariant(), EncodeTo64(Guid.NewGuid().ToString()));
            }
            SaveFolderIDS(email, folders);
        }

        /// <summary>
        /// Deletes the folder-ID, device, log and subscription files, each under the lock that
        /// guards it, then evicts the cache entry. Any exception, including one for an unknown
        /// user, is swallowed and ends the cleanup at that point.
        /// </summary>
        public static void RemoveFromEWS(string emailAddress){
            User user;
            try{
                Mailman.Get().GetUser(emailAddress, out user);
                lock (user.EWSFolderIDLocker){
                    if (File.Exists(user.MailboxPath + EWSPaths.FolderIDPath))
                        File.Delete(user.MailboxPath + EWSPaths.FolderIDPath);
                    if (File.Exists(user.MailboxPath + EWSPaths.DevicePath))
                        File.Delete(user.MailboxPath + EWSPaths.DevicePath);
                }
                lock (user.EWSModLocker){
                    if (File.Exists(user.MailboxPath + EWSPaths.ModificationsPath))
                        File.Delete(user.MailboxPath + EWSPaths.ModificationsPath);
                    if (File.Exists(user.MailboxPath + EWSPaths.FolderChangePath))
                        File.Delete(user.MailboxPath + EWSPaths.FolderChangePath);
                    if (File.Exists(user.MailboxPath + EWSPaths.ContactsTaskDeletionPath))
                        File.Delete(user.MailboxPath + EWSPaths.ContactsTaskDeletionPath);
                }
                lock (user.EWSSubcriptionLocker){
                    if (File.Exists(user.MailboxPath + EWSPaths.SubscriptionPath))
                        File.Delete(user.MailboxPath + EWSPaths.SubscriptionPath);
                }
                EWSCache.RemoveFromCache(emailAddress);
            }
            catch{
            }
        }

        /// <summary>
        /// Reports the last sync time: the cache entry's _lastAccessed when an entry is loaded,
        /// otherwise the time stored in the device file. Returns false with MinValue only when
        /// neither exists; a device file that cannot be read still returns true, with MinValue.
        /// </summary>
        public static bool CheckEWSSync(string emailAddress, out DateTime ewsLastSync){
            User user;
            Mailman.Get().GetUser(emailAddress, out user);
            EWSCacheData cache = EWSCache.GetCacheAccess(emailAddress);
            if (cache != null){
                ewsLastSync = cache._lastAccessed;
                return true;
            }
            else{
                if (File.Exists(user.MailboxPath + EWSPaths.DevicePath)){
                    lock (user.EWSFolderIDLocker){
                        DateTime lastAccess = DateTime.MinValue;
                        BinaryReader reader = null;
                        try{
                            reader = new BinaryReader(new FileStream(user.MailboxPath + EWSPaths.DevicePath, FileMode.Open, FileAccess.Read));
                            // The device file starts with a UInt32, which is skipped to reach the
                            // Int64 binary time that follows it.
                            reader.ReadUInt32();
                            lastAccess = DateTime.FromBinary(reader.ReadInt64());
                            reader.Close();
                        }
                        catch{
                            if (reader != null)
                                reader.Close();
                        }
                        ewsLastSync = lastAccess;
                        return true;
                    }
                }
                else{
                    ewsLastSync = DateTime.MinValue;
                    return false;
                }
            }
        }

        /// <summary>
        /// Acts as the gate for the event handlers: an unknown user, or one with no folder-ID file
        /// yet, produces no log records. The file is checked directly, because loading the cache
        /// here would create that file through LoadFolderIDS.
        /// </summary>
        private static bool CacheCheck(string emailAddress){
            User user;
            if (!Mailman.Get().GetUser(emailAddress, out user))
                return false;
            return File.Exists(user.MailboxPath + EWSPaths.FolderIDPath);
        }

        /// <summary>
        /// Differs from FetchFromCache only in asking EWSCache.GetCacheAccess for the existing
        /// entry. A missing entry is built from disk with the folder IDs, an empty subscription
        /// list and log records from the last 8 minutes, so at 12:10 UTC records from 12:02 onward
        /// are loaded. Subscriptions are not carried over into a rebuilt entry.
        /// </summary>
        private static EWSCacheData FetchFromCacheNoAccs(string emailAddress){
            User user;
            Mailman.Get().GetUser(emailAddress, out user);
            EWSCacheData cache = EWSCache.GetCacheAccess(emailAddress);
            if (cache == null){
                EWSCache.AddUserToCache(emailAddress);
                cache = EWSCache.GetCache(emailAddress);
                cache.folderIDLookup = LoadFolderIDS(user.MailboxPath, emailAddress);
                cache.subscriptionList = new List<EWSSubscription>();
                cache.modifications = FromModificationsFile(emailAddress, DateTime.UtcNow.AddMinutes(-8));
                cache.folderModifications = FromFolderModificationFile(emailAddress, DateTime.UtcNow.AddMinutes(-8));
            }
            return cache;
        }

        /// <summary>
        /// Returns the user's cache entry, building it on first use in the same way as
        /// FetchFromCacheNoAccs. Because of the 8-minute window, a query older than the oldest
        /// loaded record falls back to the log files.
        /// </summary>
        private static EWSCacheData FetchFromCache(string emailAddress){
            User user;
            Mailman.Get().GetUser(emailAddress, out user);
            EWSCacheData cache = EWSCache.GetCache(emailAddress);
            if (cache == null){
                EWSCache.AddUserToCache(emailAddress);
                cache = EWSCache.GetCache(emailAddress);
                cache.folderIDLookup = LoadFolderIDS(user.MailboxPath, emailAddress);
                cache.subscriptionList = new List<EWSSubscription>();
                cache.modifications = FromModificationsFile(emailAddress, DateTime.UtcNow.AddMinutes(-8));
                cache.folderModifications = FromFolderModificationFile(emailAddress, DateTime.UtcNow.AddMinutes(-8));
            }
            return cache;
        }    
    }
}
