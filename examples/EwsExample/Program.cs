/*
 * Points the mail store at the given folder, wipes and rebuilds john's mailbox folders along with
 * a mailbox for mary, then drives ExchangeSyncHelper through folder IDs, subscriptions, message
 * changes, folder changes, PIM deletions, and status and clean-up, printing each result. It plays
 * the mail server's part: each folder change is made on disk and then reported through the
 * matching MailStoreEventNotifier delegate. Those delegate calls depend on
 * SubscribeToMailStoreEvents having run first, because a delegate field that was never assigned is
 * null and invoking it throws. Every "since" query reads from start. The program returns 2 when it
 * is not given exactly one argument, and 0 otherwise.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EvbeDex.ZallaLio.MailStore;
using ZallaLio.EWS;

namespace EwsExample
{
    /// <summary>
    /// Runs the EWS helper against the mail server stand-in on the folder it is given, doing the
    /// mail server's part: it lays out the mailboxes and raises the store's events.
    /// </summary>
    public static class Program
    {
        private const string Email = "john@example.com";

        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: EwsExample.exe <folder>");
                return 2;
            }
            // Mailman.StorePath reads this variable on every call, so it must be set before the
            // first store lookup.
            Environment.SetEnvironmentVariable("ZALLALIO_MAILSTORE", Path.GetFullPath(args[0]));
            string home = Path.Combine(Mailman.StorePath, "example.com", "john");
            // Removing john's folder, together with any files written by earlier runs, gives each
            // run the same starting state.
            if (Directory.Exists(home))
                Directory.Delete(home, true);
            Directory.CreateDirectory(Path.Combine(home, "inbox", "projects"));
            Directory.CreateDirectory(Path.Combine(home, "sent"));
            // Mary needs a folder of her own because GetUser returns false for an address whose
            // folder is missing.
            Directory.CreateDirectory(Path.Combine(Mailman.StorePath, "example.com", "mary", "inbox"));
            User user;
            // The result is not checked; GetUser succeeds here because the folder was just
            // created, and MailboxPath ends in the separator, which is why "EWS_FolderID.xml" can
            // be appended without one.
            Mailman.Get().GetUser(Email, out user);
            string mailbox = user.MailboxPath;
            ExchangeSyncHelper.SubscribeToMailStoreEvents();
            // start lies one second before any change made below, and every later Since query
            // reads from it.
            DateTime start = DateTime.UtcNow.AddSeconds(-1);

            Console.WriteLine("== folder IDs");
            string inboxID = ExchangeSyncHelper.GetFolderID(mailbox, Email, "inbox");
            Console.WriteLine("inbox -> " + inboxID + ", back to " + ExchangeSyncHelper.GetFolderPathFromID(Email, inboxID));
            Console.WriteLine("EWS_FolderID.xml written: " + File.Exists(mailbox + "EWS_FolderID.xml"));
            Console.WriteLine("all IDs: " + ExchangeSyncHelper.ListFolderIDs(mailbox, Email).Length);
            foreach (string id in ExchangeSyncHelper.ListFolderIDs(mailbox, Email))
                Console.WriteLine("  " + ExchangeSyncHelper.GetFolderPathFromID(Email, id));
            Console.WriteLine("publicfoldersroot*\\mary|inbox -> " + ExchangeSyncHelper.GetFolderID(mailbox, Email, "publicfoldersroot*\\mary|inbox"));
            string notesID = ExchangeSyncHelper.AddNewFolderIDEntry(mailbox, Email, "notes");
            ExchangeSyncHelper.UpdateFolderIDEntry(mailbox, Email, "notes", "journal");
            // The rename passes only when the old ID now maps to the new path.
            Console.WriteLine("notes renamed to journal keeps its ID: " + (ExchangeSyncHelper.GetFolderPathFromID(Email, notesID) == "journal"));
            ExchangeSyncHelper.UpdateFolderPath(mailbox, Email, "journal", "archive\\journal");
            Console.WriteLine("journal moved: " + ExchangeSyncHelper.GetFolderPathFromID(Email, notesID));
            // This call takes the address before the mailbox path, the reverse of the calls above
            // it.
            ExchangeSyncHelper.RemoveFolderIDEntry(Email, mailbox, "archive\\journal");
            // The ?? prints a placeholder once the ID no longer resolves to a path.
            Console.WriteLine("removed: " + (ExchangeSyncHelper.GetFolderPathFromID(Email, notesID) ?? "(no such ID)"));

            Console.WriteLine("== subscriptions");
            string subscription = ExchangeSyncHelper.SubscribeEvents(mailbox, Email, new[] { inboxID }, 5, 30);
            Console.WriteLine("subscription " + subscription + ": events " + ExchangeSyncHelper.GetSubscriptionEvents(mailbox, Email, subscription)
                + ", folders " + string.Join(",", ExchangeSyncHelper.GetSubscriptionFolders(mailbox, Email, subscription)));
            Console.WriteLine("unsubscribed: " + ExchangeSyncHelper.Unsubscribe(mailbox, Email, subscription) + ", events now " + ExchangeSyncHelper.GetSubscriptionEvents(mailbox, Email, subscription));

            Console.WriteLine("== message changes");
            // Store events use '/' between path levels, as the mail server raises them, while the
            // helper calls above use '\\'.
            MailStoreEventNotifier.EmailUpdatedDelegate(Email, "inbox", new List<uint> { 1, 2 });
            MailStoreEventNotifier.EmailMessagesDeletedDelegate(Email, "inbox/projects", new List<uint> { 3 });
            ExchangeSyncHelper.AddItemCopiedModification(Email, "sent", new uint[] { 4 });
            foreach (var mod in ExchangeSyncHelper.GetModificationsSince(Email, start))
                Console.WriteLine("  " + mod.modType + " uid " + mod.uid + " in " + ExchangeSyncHelper.GetFolderPathFromID(Email, mod.folderID));

            Console.WriteLine("== folder changes");
            // The disk comes first and the event second, the order in which the mail server would
            // act.
            Directory.CreateDirectory(Path.Combine(home, "drafts"));
            MailStoreEventNotifier.MailboxCreatedDelegate(Email, "drafts");
            // The ID is read after the create event and before the move, so the next lines can
            // show that the ID follows the folder.
            string draftsID = ExchangeSyncHelper.GetFolderID(mailbox, Email, "drafts");
            Directory.Move(Path.Combine(home, "drafts"), Path.Combine(home, "inbox", "drafts"));
            MailStoreEventNotifier.MailboxRenamedDelegate(Email, "drafts", "inbox/drafts");
            Console.WriteLine("drafts moved to " + ExchangeSyncHelper.GetFolderPathFromID(Email, draftsID) + " keeping its ID");
            Directory.Delete(Path.Combine(home, "inbox", "projects"));
            MailStoreEventNotifier.MailboxDeletedDelegate(Email, "inbox/projects");
            // Only changes since start are listed; a deleted folder's ID no longer gives a path,
            // hence the ?? text.
            foreach (var mod in ExchangeSyncHelper.GetFolderModificationsSince(Email, start))
                Console.WriteLine("  " + mod.modType + " " + (ExchangeSyncHelper.GetFolderPathFromID(Email, mod.folderID) ?? "(deleted folder)") + " " + mod.folderID);

            Console.WriteLine("== PIM deletions");
            ExchangeSyncHelper.OnDeletedAppointments(Email, new List<string> { "appointment-1" });
            ExchangeSyncHelper.OnDeletedContacts(Email, new List<string> { "contact-1", "contact-2" });
            ExchangeSyncHelper.OnDeletedTask(Email, "task-1");
            foreach (var deletion in ExchangeSyncHelper.GetAppointmentDeletionsSince(Email, start))
                Console.WriteLine("  appointment " + deletion.GUID);
            foreach (var deletion in ExchangeSyncHelper.GetContactDeletionsSince(Email, start))
                Console.WriteLine("  contact " + deletion.GUID);
            foreach (var deletion in ExchangeSyncHelper.GetTaskDeletionsSince(Email, start))
                Console.WriteLine("  task " + deletion.GUID);

            Console.WriteLine("== status and clean-up");
            DateTime lastSync;
            // "u" prints lastSync in universal sortable form.
            Console.WriteLine("synced: " + ExchangeSyncHelper.CheckEWSSync(Email, out lastSync) + ", last " + lastSync.ToString("u"));
            ExchangeSyncHelper.CreateSharedModFile("mary@example.com");
            // The check looks for the file in mary's user folder below the store.
            Console.WriteLine("shared modifications file for mary: " + File.Exists(Path.Combine(Mailman.StorePath, "example.com", "mary", "EWS_Modifications.dat")));
            ExchangeSyncHelper.CleanupAndKill();
            Console.WriteLine("writing: " + ExchangeSyncHelper.IsWriting());
            ExchangeSyncHelper.RemoveFromEWS(Email);
            // GetFiles counts only the files directly in john's folder, not those in his mailbox
            // subfolders.
            Console.WriteLine("after RemoveFromEWS synced: " + ExchangeSyncHelper.CheckEWSSync(Email, out lastSync) + ", files left: " + Directory.GetFiles(home).Length);
            return 0;
        }
    }
}
