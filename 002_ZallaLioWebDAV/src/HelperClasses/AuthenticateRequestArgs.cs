using System;

namespace ZallaLio.WebDAV.HelperClasses
{
    /// NOTE: This event is pre-register event and therefore limited in the amount of
    /// processing that is permitted
    public class AuthenticateRequestArgs : EventArgs
    {
        /// <summary>
        /// Set by the handler to accept the request.
        /// </summary>
        public bool IsAuthenticated;
        public AuthenticationInfo AuthInfo;
        public AuthenticateRequestArgs(AuthenticationInfo authInfo)
        {
            AuthInfo = authInfo;
        }
    }
}
