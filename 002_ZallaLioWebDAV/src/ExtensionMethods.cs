using System;
using System.Web;
using System.Web.Caching;

namespace ZallaLio.WebDAV
{
    public static class ExtensionMethods
    {
        #region Public Methods

        /// <summary>
        /// Returns the path to the current application, either the root (/) or the virtual
        /// directory (/mail/).
        /// </summary>
        public static string VirtualAppPath(this HttpApplication Context)
        {
            string path = Context.Request.ApplicationPath;

            if (!path.StartsWith("/"))
                path = "/" + path;

            if (!path.EndsWith("/"))
                path += "/";

            return path;
        }

        // NOTE: When this code changes, the pair function needs to change as well.
        /// <summary>
        /// Finds the relative path of the request (no file) from the root or virtual
        /// application directory. In other words, if the application is "/mail/" and
        /// this function is called on a request for "/mail/dav/john/Contacts/file.txt",
        /// "dav/john/Contacts/" will be returned.
        /// </summary>
        public static string RelativePath(this HttpApplication Context)
        {
            string vpath = Context.VirtualAppPath();
            string requestPath = Context.Request.Path;

            // Drops everything after the last slash, e.g. "/mail/dav/a.txt" becomes "/mail/dav/".
            int pos = requestPath.LastIndexOf('/');
            if (pos >= 0)
                requestPath = requestPath.Substring(0, pos + 1);

            // A path outside the application is returned whole, with its leading slash.
            if (requestPath.StartsWith(vpath))
                return requestPath.Substring(vpath.Length);
            else
                return requestPath;
        }

        /// <summary>
        /// Finds the relative path of the request (including file) from the root or virtual
        /// application directory. In other words, if the application is "/mail/" and
        /// this function is called on a request for "/mail/dav/john/Contacts/file.txt",
        /// "dav/john/Contacts/file.txt" will be returned.
        /// </summary>
        public static string RelativeFilePath(this HttpApplication Context)
        {
            string vpath = Context.VirtualAppPath();
            string requestPath = Context.Request.Path;

            if (requestPath.StartsWith(vpath))
                return requestPath.Substring(vpath.Length);
            else
                return requestPath;
        }

        /// <summary>
        /// True when the string is neither null nor empty.
        /// </summary>
        public static bool HasValue(this string value)
        {
            return !string.IsNullOrEmpty(value);
        }

        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// Culture-invariant, case-insensitive StartsWith; a null string starts with nothing.
        /// </summary>
        public static bool StartsWithInvariant(this string value, string start)
        {
            return value != null && value.StartsWith(start, StringComparison.InvariantCultureIgnoreCase);
        }

        #endregion // Public Methods
    }
}
