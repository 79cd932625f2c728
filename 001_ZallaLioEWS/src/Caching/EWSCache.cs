using System;
using System.Collections.Generic;
using ZallaLio.Config.ExchangeWebServices;

namespace EvbeDex.ZallaLio.MailStore.Caching
{
    /// <summary>
    /// What the EWS helper keeps in memory for one user.
    /// </summary>
    public class EWSCacheData
    {
        public List<EWSSubscription> subscriptionList = new List<EWSSubscription>();
        public Dictionary<string, string> folderIDLookup = new Dictionary<string, string>();
        public List<EWSModification> modifications = new List<EWSModification>();
        public List<EWSFolderModification> folderModifications = new List<EWSFolderModification>();
        public List<EWSContactTaskDeletion> contactTaskDeletions = new List<EWSContactTaskDeletion>();
        /// <summary>
        /// When the entry was last fetched with GetCache: the user's last sync.
        /// </summary>
        public DateTime _lastAccessed = DateTime.UtcNow;
    }

    /// <summary>
    /// The EWS data of each user, keyed by e-mail address.
    /// </summary>
    public static class EWSCache
    {
        private static readonly Dictionary<string, EWSCacheData> _cache = new Dictionary<string, EWSCacheData>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Adds an empty entry unless the user has one.
        /// </summary>
        public static void AddUserToCache(string emailAddress)
        {
            lock (_cache)
            {
                if (!_cache.ContainsKey(emailAddress))
                    _cache.Add(emailAddress, new EWSCacheData());
            }
        }

        /// <summary>
        /// The user's entry, stamped as accessed now, or null.
        /// </summary>
        public static EWSCacheData GetCache(string emailAddress)
        {
            lock (_cache)
            {
                EWSCacheData data = GetCacheAccess(emailAddress);
                if (data != null)
                    data._lastAccessed = DateTime.UtcNow;
                return data;
            }
        }

        /// <summary>
        /// The user's entry, or null, without stamping it.
        /// </summary>
        public static EWSCacheData GetCacheAccess(string emailAddress)
        {
            lock (_cache)
            {
                EWSCacheData data;
                return _cache.TryGetValue(emailAddress, out data) ? data : null;
            }
        }

        public static void RemoveFromCache(string emailAddress)
        {
            lock (_cache)
                _cache.Remove(emailAddress);
        }
    }
}
