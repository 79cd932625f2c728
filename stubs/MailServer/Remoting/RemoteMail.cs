// STAND-IN: the mail server's remoting interface, as far as the WebDAV part calls it. It keeps each
// user's calendar properties and their cache in this process's memory. The key callers pass is not
// checked.
using System;
using System.Collections.Generic;
using ZallaLio.Config.Calendaring;

namespace EvbeDex.ZallaLio.Remoting
{
    public static class RemoteMail
    {
        private static readonly object _lock = new object();
        private static readonly Dictionary<string, CalendarData> _calProperties = new Dictionary<string, CalendarData>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, Dictionary<string, string>> _calPropertyCache = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The user's saved calendar properties, or an empty set when none were saved.
        /// </summary>
        public static CalendarData LoadUserCalProperties(string key, string user)
        {
            lock (_lock)
            {
                CalendarData data;
                return _calProperties.TryGetValue(user, out data) ? data : new CalendarData();
            }
        }

        public static void SaveUserCalProperties(string key, string user, CalendarData data)
        {
            lock (_lock)
                _calProperties[user] = data;
        }

        public static void AddCalPropertyCache(string key, string user, string name, string value)
        {
            lock (_lock)
            {
                Dictionary<string, string> cache;
                if (!_calPropertyCache.TryGetValue(user, out cache))
                    _calPropertyCache[user] = cache = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                cache[name] = value;
            }
        }

        /// <summary>
        /// The cached value, or null when it is not cached.
        /// </summary>
        public static string GetCalPropertyCacheItem(string key, string user, string name)
        {
            lock (_lock)
            {
                Dictionary<string, string> cache;
                string value;
                if (_calPropertyCache.TryGetValue(user, out cache) && cache.TryGetValue(name, out value))
                    return value;
                return null;
            }
        }
    }
}
