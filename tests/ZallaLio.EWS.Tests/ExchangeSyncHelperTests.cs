/*
 * Tests ExchangeSyncHelper against a mail store on a temporary folder named through
 * ZALLALIO_MAILSTORE. MailStoreFixture sets that variable and subscribes the helper to the mail
 * store's events before any test runs, so MailStoreEventNotifier delegate calls reach the helper's
 * journals. Each test creates its own user with a random local part, so its mailbox files stay
 * apart from other tests'. Parallel runs are off for the assembly because the environment variable
 * is process-wide and the helper is called through static members. Tests drive the helper, then
 * read results back or inspect the files it writes in the mailbox.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using EvbeDex.ZallaLio.MailStore;
using ZallaLio.Config.ExchangeWebServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZallaLio.EWS.Tests
{
    /// <summary>
    /// The mail server stand-in on a temporary folder, with the helper subscribed to its events.
    /// </summary>
    public sealed class MailStoreFixture : IDisposable
    {
        /// <summary>
        /// A new folder per fixture, deleted with its contents in Dispose.
        /// </summary>
        public readonly string Store = Path.Combine(Path.GetTempPath(), "ews-tests-" + Guid.NewGuid().ToString("N"));

        public MailStoreFixture()
        {
            // Set before the subscription and before any test touches the store.
            Environment.SetEnvironmentVariable("ZALLALIO_MAILSTORE", Store);
            ExchangeSyncHelper.SubscribeToMailStoreEvents();
        }

        /// <summary>
        /// A new user with the given mailbox folders; returns the address.
        /// </summary>
        public string NewUser(params string[] folders)
        {
            // "u" plus eight hex digits of a new Guid.
            string local = "u" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // DefaultIfEmpty gives one empty name, so a call with no folders still creates the
            // user's directory under Store/example.com.
            foreach (string folder in folders.DefaultIfEmpty(""))
                Directory.CreateDirectory(Path.Combine(Store, "example.com", local, folder));
            return local + "@example.com";
        }

        public static string MailboxPath(string email)
        {
            User user;
            // Only the out value is used; the call's return is ignored.
            Mailman.Get().GetUser(email, out user);
            return user.MailboxPath;
        }

        public void Dispose()
        {
            Directory.Delete(Store, true);
        }
    }

    public class ExchangeSyncHelperTests : IClassFixture<MailStoreFixture>
    {
        private readonly MailStoreFixture store;

        public ExchangeSyncHelperTests(MailStoreFixture store)
        {
            this.store = store;
        }

        [Fact]
        public void EventSubscriptions()
        {
            string email = store.NewUser("inbox");
            string mailbox = MailStoreFixture.MailboxPath(email);
            string inboxID = ExchangeSyncHelper.GetFolderID(mailbox, email, "inbox");
            // The 6 given here is what GetSubscriptionEvents returns; unknown or removed IDs give
            // 0, and unsubscribing under another address returns false.
            string id = ExchangeSyncHelper.SubscribeEvents(mailbox, email, new[] { inboxID }, 6, 30);

            Assert.Equal(6, ExchangeSyncHelper.GetSubscriptionEvents(mailbox, email, id));
            Assert.Equal(new[] { "inbox" }, ExchangeSyncHelper.GetSubscriptionFolders(mailbox, email, id));
            Assert.Equal(0, ExchangeSyncHelper.GetSubscriptionEvents(mailbox, email, "unknown"));
            Assert.True(ExchangeSyncHelper.Unsubscribe(mailbox, email, id));
            Assert.Equal(0, ExchangeSyncHelper.GetSubscriptionEvents(mailbox, email, id));
            Assert.False(ExchangeSyncHelper.Unsubscribe(mailbox, "nobody@example.com", id));
        }

        [Fact]
        public void FolderIDs()
        {
            // On disk the nested folder uses the system separator, while the helper is given
            // backslash paths.
            string email = store.NewUser("inbox\\sub".Replace('\\', Path.DirectorySeparatorChar), "sent");
            string owner = store.NewUser("shared");
            string mailbox = MailStoreFixture.MailboxPath(email);
            // The first lookup writes EWS_FolderID.xml in the mailbox; the later lowercase lookup
            // returns the same ID, so names are matched without case.
            string inboxID = ExchangeSyncHelper.GetFolderID(mailbox, email, "INBOX");

            var paths = XDocument.Load(mailbox + "EWS_FolderID.xml").Root.Elements("Mailbox").Select(m => (string)m.Attribute("Path")).ToList();
            // The file starts with seven fixed entries ending in *, then one per user folder in no
            // fixed order, hence the sort; 7 + 3 gives the ten IDs listed.
            Assert.Equal(new[] { "root*", "msgfolderroot*", "contacts*", "globaladdresslist*", "publicfoldersroot*", "tasks*", "calendar*" }, paths.Take(7));
            Assert.Equal(new[] { "inbox", "inbox\\sub", "sent" }, paths.Skip(7).OrderBy(p => p));
            Assert.Equal(inboxID, ExchangeSyncHelper.GetFolderID(mailbox, email, "inbox"));
            Assert.Equal(10, ExchangeSyncHelper.ListFolderIDs(mailbox, email).Length);
            Assert.Equal("inbox", ExchangeSyncHelper.GetFolderPathFromID(email, inboxID));
            Assert.Null(ExchangeSyncHelper.GetFolderPathFromID(email, "unknown"));

            string local = owner.Split('@')[0];
            // A path of publicfoldersroot*\, the owner's local part, | and a folder name reaches
            // another user's folder and yields the owner's own ID for it.
            string sharedID = ExchangeSyncHelper.GetFolderID(mailbox, email, "publicfoldersroot*\\" + local + "|shared");
            Assert.Equal(ExchangeSyncHelper.GetFolderID(MailStoreFixture.MailboxPath(owner), owner, "shared"), sharedID);

            // Adding the same path in another case returns the existing ID, and the update and
            // move below keep that ID while changing its path.
            string notesID = ExchangeSyncHelper.AddNewFolderIDEntry(mailbox, email, "notes");
            Assert.Equal(notesID, ExchangeSyncHelper.AddNewFolderIDEntry(mailbox, email, "Notes"));
            ExchangeSyncHelper.UpdateFolderIDEntry(mailbox, email, "notes", "journal");
            Assert.Equal("journal", ExchangeSyncHelper.GetFolderPathFromID(email, notesID));
            ExchangeSyncHelper.UpdateFolderPath(mailbox, email, "journal", "inbox\\journal");
            Assert.Equal("inbox\\journal", ExchangeSyncHelper.GetFolderPathFromID(email, notesID));
            // This call takes the address before the mailbox path, the reverse of the other calls;
            // afterwards the entry is gone from the file.
            ExchangeSyncHelper.RemoveFolderIDEntry(email, mailbox, "inbox\\journal");
            Assert.Null(ExchangeSyncHelper.GetFolderPathFromID(email, notesID));
            Assert.DoesNotContain("journal", File.ReadAllText(mailbox + "EWS_FolderID.xml"));
        }

        [Fact]
        public void MessageChangeJournal()
        {
            string email = store.NewUser("inbox", "inbox\\sub".Replace('\\', Path.DirectorySeparatorChar));
            string mailbox = MailStoreFixture.MailboxPath(email);
            string inboxID = ExchangeSyncHelper.GetFolderID(mailbox, email, "inbox");
            string subID = ExchangeSyncHelper.GetFolderID(mailbox, email, "inbox\\sub");
            // One second back so events stamped in the current tick still fall after the bound.
            DateTime start = DateTime.UtcNow.AddSeconds(-1);

            // Four calls give five uid entries: 1 and 2 updated, 1 again, 3 deleted in sub, 4
            // added by a copy; the slash paths resolve to the backslash folder IDs.
            MailStoreEventNotifier.EmailUpdatedDelegate(email, "inbox", new List<uint> { 1, 2 });
            MailStoreEventNotifier.EmailUpdatedDelegate(email, "inbox", new List<uint> { 1 });
            MailStoreEventNotifier.EmailMessagesDeletedDelegate(email, "inbox/sub", new List<uint> { 3 });
            ExchangeSyncHelper.AddItemCopiedModification(email, "inbox/sub", new uint[] { 4 });

            // Before the oldest entry in memory: read from the file, which keeps every event.
            var fromFile = ExchangeSyncHelper.GetModificationsSince(email, start);
            // The file keeps both updates of uid 1, and entry 3 is the deletion in sub.
            Assert.Equal(new uint[] { 1, 2, 1, 3, 4 }, fromFile.Select(m => m.uid));
            Assert.Equal(EWSModificationType.Delete, fromFile[3].modType);
            Assert.Equal(subID, fromFile[3].folderID);
            Assert.Equal(EWSModificationType.Add, fromFile[4].modType);

            // From the oldest entry in memory on: memory, one entry per uid and folder, bound included.
            var firstInMemory = ExchangeSyncHelper.GetModificationsSince(email, fromFile[1].modDate);
            // Using uid 2's date as the bound drops the first entry, and uid 1's two updates come
            // back as one entry after uid 2.
            Assert.Equal(new uint[] { 2, 1, 3, 4 }, firstInMemory.Select(m => m.uid));
            Assert.Equal(inboxID, firstInMemory[0].folderID);

            // A user whose folder IDs were never requested gets no modifications file from an
            // event.
            string neverSynced = store.NewUser("inbox");
            MailStoreEventNotifier.EmailUpdatedDelegate(neverSynced, "inbox", new List<uint> { 1 });
            Assert.False(File.Exists(MailStoreFixture.MailboxPath(neverSynced) + EWSPaths.ModificationsPath));
        }

        [Fact]
        public void FolderChangeJournal()
        {
            string email = store.NewUser("inbox");
            string mailbox = MailStoreFixture.MailboxPath(email);
            ExchangeSyncHelper.GetFolderID(mailbox, email, "inbox");
            DateTime start = DateTime.UtcNow.AddSeconds(-1);

            // Created, renamed and deleted through store events with slash paths; the ID survives
            // the rename, the delete removes its mapping, and the journal records Add, Modify and
            // Delete for that one ID.
            MailStoreEventNotifier.MailboxCreatedDelegate(email, "inbox/new");
            string newID = ExchangeSyncHelper.GetFolderID(mailbox, email, "inbox\\new");
            MailStoreEventNotifier.MailboxRenamedDelegate(email, "inbox/new", "inbox/renamed");
            Assert.Equal("inbox\\renamed", ExchangeSyncHelper.GetFolderPathFromID(email, newID));
            MailStoreEventNotifier.MailboxDeletedDelegate(email, "inbox/renamed");
            Assert.Null(ExchangeSyncHelper.GetFolderPathFromID(email, newID));

            var changes = ExchangeSyncHelper.GetFolderModificationsSince(email, start);
            Assert.Equal(new[] { EWSModificationType.Add, EWSModificationType.Modify, EWSModificationType.Delete }, changes.Select(c => c.modType).ToArray());
            Assert.All(changes, c => Assert.Equal(newID, c.folderID));

            // A cold cache holds only the last eight minutes; older changes come from the file.
            string restarted = store.NewUser("inbox");
            // One record written by hand in the file's layout: an int type, a string ID and a
            // DateTime in binary form, an hour old.
            using (var writer = new BinaryWriter(File.Create(MailStoreFixture.MailboxPath(restarted) + EWSPaths.FolderChangePath)))
            {
                writer.Write((int)EWSModificationType.Add);
                writer.Write("earlier-id");
                writer.Write(DateTime.UtcNow.AddHours(-1).ToBinary());
            }
            Assert.Equal(new[] { "earlier-id" }, ExchangeSyncHelper.GetFolderModificationsSince(restarted, DateTime.UtcNow.AddHours(-2)).Select(c => c.folderID));
        }

        [Fact]
        public void PimDeletions()
        {
            string email = store.NewUser("inbox");
            ExchangeSyncHelper.GetFolderID(MailStoreFixture.MailboxPath(email), email, "inbox");
            DateTime start = DateTime.UtcNow.AddSeconds(-1);

            // Appointment, contact and task deletions are kept apart: each query returns only its
            // own kind.
            ExchangeSyncHelper.OnDeletedAppointments(email, new List<string> { "a1" });
            ExchangeSyncHelper.OnDeletedContacts(email, new List<string> { "c1", "c2" });
            ExchangeSyncHelper.OnDeletedTask(email, "t1");

            Assert.Equal(new[] { "a1" }, ExchangeSyncHelper.GetAppointmentDeletionsSince(email, start).Select(d => d.GUID));
            Assert.Equal(new[] { "c1", "c2" }, ExchangeSyncHelper.GetContactDeletionsSince(email, start).Select(d => d.GUID));
            Assert.Equal(new[] { "t1" }, ExchangeSyncHelper.GetTaskDeletionsSince(email, start).Select(d => d.GUID));
            // A bound in the future returns nothing.
            Assert.Empty(ExchangeSyncHelper.GetTaskDeletionsSince(email, DateTime.UtcNow.AddMinutes(1)));

            // A rebuilt cache starts with no deletions in memory; they come from the file.
            string restarted = store.NewUser("inbox");
            // One record in the contact and task deletion file: GUID, binary date, then the kind
            // "TASK".
            using (var writer = new BinaryWriter(File.Create(MailStoreFixture.MailboxPath(restarted) + EWSPaths.ContactsTaskDeletionPath)))
            {
                writer.Write("t0");
                writer.Write(DateTime.UtcNow.AddHours(-1).ToBinary());
                writer.Write("TASK");
            }
            Assert.Equal(new[] { "t0" }, ExchangeSyncHelper.GetTaskDeletionsSince(restarted, DateTime.UtcNow.AddHours(-2)).Select(d => d.GUID));
        }

        [Fact]
        public void StatusAndCleanup()
        {
            string email = store.NewUser("inbox");
            string mailbox = MailStoreFixture.MailboxPath(email);
            DateTime lastSync;
            // A user with no sync state yet reports false.
            Assert.False(ExchangeSyncHelper.CheckEWSSync(email, out lastSync));

            // A folder ID lookup followed by an event marks the user as synced, with a last-sync
            // time not before this moment.
            DateTime before = DateTime.UtcNow;
            ExchangeSyncHelper.GetFolderID(mailbox, email, "inbox");
            MailStoreEventNotifier.EmailUpdatedDelegate(email, "inbox", new List<uint> { 1 });
            Assert.True(ExchangeSyncHelper.CheckEWSSync(email, out lastSync));
            Assert.True(lastSync >= before);

            // Leaves a non-empty modifications file in the mailbox.
            ExchangeSyncHelper.CreateSharedModFile(email);
            Assert.True(new FileInfo(mailbox + EWSPaths.ModificationsPath).Length > 0);
            ExchangeSyncHelper.CleanupAndKill();
            Assert.False(ExchangeSyncHelper.IsWriting());

            // Removes every file at the mailbox's top level, which leaves only folders, and the
            // user reports unsynced again.
            ExchangeSyncHelper.RemoveFromEWS(email);
            Assert.Empty(Directory.GetFiles(mailbox));
            Assert.False(ExchangeSyncHelper.CheckEWSSync(email, out lastSync));
        }
    }
}
