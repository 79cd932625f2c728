/*
 * Base WebDAV exception; it carries only a message.
 */
using System;

namespace ZallaLio.WebDAV.Exceptions
{
    public class WebDAVException : Exception
    {
        public WebDAVException(String message) : base(message) { }
    }
}
