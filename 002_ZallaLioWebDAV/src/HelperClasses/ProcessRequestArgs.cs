#region Using directives

using System;
using System.Web;

#endregion

namespace ZallaLio.WebDAV.HelperClasses {
    /// <summary>
    /// Event arguments for the ProcessRequest command to tell whether the WebDAV module should handle this request
    /// </summary>
    public class ProcessRequestArgs : EventArgs {

        /// <summary>
        /// Determines whether the request should be processed by the WebDAV provider
        /// </summary>
        public Boolean ShouldProcessRequest;

        /// <summary>
        /// The virtual path of the request
        /// </summary>
        public String Path;

        public ProcessRequestArgs(String Path) : base() {
            this.Path = Path;
        }
    }
}
