using System;

namespace ZallaLio.Config.ExchangeWebServices
{
    /// <summary>
    /// The kind of a recorded change; written to the change files as an int.
    /// </summary>
    public enum EWSModificationType
    {
        Add = 0,
        Modify = 1,
        Delete = 2
    }

    /// <summary>
    /// A client's subscription to the events of some folders.
    /// </summary>
    public class EWSSubscription
    {
        public string ID;
        public string[] folderIDs;
        public int eventFlags;
        public int timeout;
    }

    /// <summary>
    /// A change to one message (uid) of a folder.
    /// </summary>
    public class EWSModification
    {
        public DateTime modDate;
        public EWSModificationType modType;
        public uint uid;
        public string folderID;
    }

    /// <summary>
    /// A change to a folder.
    /// </summary>
    public class EWSFolderModification
    {
        public string folderID;
        public DateTime modDate;
        public EWSModificationType modType;
    }

    /// <summary>
    /// A deleted appointment, contact or task; type is "APPOINTMENT", "CONTACT" or "TASK".
    /// </summary>
    public class EWSContactTaskDeletion
    {
        public string GUID;
        public DateTime deletionTime;
        public string type;
    }

    /// <summary>
    /// The names of the EWS files in a user's mailbox folder.
    /// </summary>
    public static class EWSPaths
    {
        public const string FolderIDPath = "EWS_FolderID.xml";
        public const string ModificationsPath = "EWS_Modifications.dat";
        public const string FolderChangePath = "EWS_FolderChanges.dat";
        public const string ContactsTaskDeletionPath = "EWS_ContactTaskDeletions.dat";
        public const string SubscriptionPath = "EWS_Subscriptions.dat";
        public const string DevicePath = "EWS_Device.dat";
    }
}
