#region Using directives

using System;
using System.Linq;
using System.Web;
using ZallaLio.WebDAV.ResourceProvider;

#endregion

namespace ZallaLio.WebDAV.HelperClasses {
    /// <summary>
    /// Event arguments for getting the provider for a given request
    /// </summary>
    public class GetProviderRequestArgs : EventArgs {

        /// <summary>
        /// The path of the request
        /// </summary>
        public string Path;

        /// <summary>
        /// The application context for this request
        /// </summary>
        public HttpApplication Context;

        /// <summary>
        /// The request/response settings
        /// </summary>
        public RequestSettings RequestSettings;

        /// <summary>
        /// Gets the provider from an event handler
        /// </summary>
        public GetProviderRequestArgs(string Path, HttpApplication Context, RequestSettings RequestSettings) :base() {
            // The Path field is the one the provider lookup goes by; commands pass RelativePath
            // here, while the file path for the operation is sent to the provider separately.
            this.Context = Context;
            this.RequestSettings = RequestSettings;
            this.Path = Path;
        }
    }
}
