/*
 * Raised when a request cannot be handled as a valid command.
 */
using System;

namespace ZallaLio.WebDAV.Exceptions
{
    public class WebDAVBadCommandException : WebDAVException
    {
        public WebDAVBadCommandException(String message) : base(message) { }
    }
}
