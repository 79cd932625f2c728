#region Using directives

using System;

#endregion

namespace ZallaLio.WebDAV.Exceptions {
    /// <summary>
    /// An exception that can be thrown when a path is incorrect or unknown
    /// </summary>
    public class WebDAVInvalidPathException : WebDAVException {

        /// <summary>
        /// The constructor for a WebDAVInvalidPathException
        /// </summary>
        /// <param name="message">The message for the exception</param>
        public WebDAVInvalidPathException(String message) : base(message) { }
    }
}
