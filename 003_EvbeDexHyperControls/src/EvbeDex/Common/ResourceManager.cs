using System;
using System.Collections.Generic;
using System.IO;

namespace EvbeDex.Common
{
    /// <summary>
    /// The controls' strings, read from GlobalResources.txt, which ships in the library: one
    /// "key=value" a line, the key with its marker ("@Status", "~Validation_vmRequired").
    /// </summary>
    public static class ResourceManager
    {
        private static readonly Dictionary<string, string> _strings = Load();

        private static Dictionary<string, string> Load()
        {
            var strings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            using (Stream stream = typeof(ResourceManager).Assembly.GetManifestResourceStream("EvbeDex.Common.GlobalResources.txt"))
            using (var reader = new StreamReader(stream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    int split = line.IndexOf('=');
                    if (split > 0 && !line.StartsWith("#"))
                        strings[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim();
                }
            }
            return strings;
        }

        /// <summary>
        /// The string for the id, or the id itself when there is none.
        /// </summary>
        public static string GetGlobalResourceString(string id)
        {
            string value;
            return _strings.TryGetValue(id, out value) ? value : id;
        }

        /// <summary>
        /// A page's string, keyed "page_id"; without one, the id with the page prefix removed.
        /// </summary>
        public static string GetGlobalResourceString(string key, string pagePrefix)
        {
            string value;
            if (_strings.TryGetValue(key, out value))
                return value;
            return key.StartsWith(pagePrefix) ? key.Substring(pagePrefix.Length) : key;
        }
    }
}
