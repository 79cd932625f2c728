#region Using directives


#endregion

namespace ZallaLio.WebDAV.Types {
    #region "Namespaces"

    /// <summary>
    /// Represents XML Namespaces for several standards (CalDav, CardDav, DAV, Apple, etc)
    /// </summary>
    public class Namespaces {
        /// <summary>
        /// Apple iCal XML namespace
        /// </summary>
        public const string AppleICal = "http://apple.com/ns/ical/";

        /// <summary>
        /// The DAV Namespaces used by most of these commands
        /// </summary>
        public const string DAV = "DAV:";

        /// <summary>
        /// The CalDAV namespace
        /// </summary>
        public const string CalDAV = "urn:ietf:params:xml:ns:caldav";

        /// <summary>
        /// The CardDAV namespace
        /// </summary>
        public const string CardDAV = "urn:ietf:params:xml:ns:carddav";

        /// <summary>
        /// CalendarServer namespace constant
        /// </summary>
        public const string CalServer = "http://calendarserver.org/ns/";

        /// <summary>
        /// Used to get the prefix for a given namespace
        /// </summary>
        /// <param name="NS">The namespace to return the prefix for</param>
        public static string GetPrefix(string NS) {
            // The match is exact and case sensitive, so "dav:" or a namespace with a trailing
            // slash missing gets the empty prefix. Each known namespace has its own short prefix,
            // for example CalDAV maps to "C" and CardDAV to "B", so the prefixes stay distinct
            // within one document.
            switch (NS) {
                case CalServer:
                    return "CS";
                case DAV:
                    return "D";
                case CalDAV:
                    return "C";
                case CardDAV:
                    return "B";
                case AppleICal:
                    return "A";
                default:
                    return "";
            }
        }
    }
    #endregion
}
