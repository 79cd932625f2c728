#region Using Directives

using System;
using System.Web;
using ZallaLio.WebDAV.ResourceProvider;
using Resources = ZallaLio.WebDAV.Resources;
using ZallaLio.WebDAV.HelperClasses;
using ZallaLio.WebDAV.Property;
using ZallaLio.WebDAV.Exceptions;

#endregion

namespace ZallaLio.WebDAV.Commands {
    /// <summary>
    /// Represents an Http PUT command in a WebDAV context
    /// </summary>
    class PutCommand : CommandBase {
        /// <summary>
        /// Constructor for a PUT command
        /// </summary>
        public PutCommand(HttpApplication Context, RequestSettings settings) :base(Context, settings) {

        }

        #region Parse and Process

        /// <summary>
        /// Currently no parsing needed for a PUT
        /// </summary>
        public override void Parse() {
            
        }

        /// <summary>
        /// Puts the file and returns the result of the operation
        /// </summary>
        public override CommandResult Process() {
            //setup the different parameters
            String content = this.GetRequestContent();

            ResourceProviderBase provider = WebDAVModule.OnGetProvider(new GetProviderRequestArgs(this.Context.RelativePath(), this.Context, this.RequestSettings));

            // Only whether the header is present counts, not what it holds; if it is present,
            // create is true.
            Boolean create = this.Context.Request.Headers["If-None-Exists"].HasValue();
            // If the header is missing, the ETag is null, and the provider decides what that
            // means.
            String ifExistsETag =this.Context.Request.Headers["If-Exists"];//"If-Exists" is Exchange-specific header

            string filePath = this.Context.RelativeFilePath();

            // The provider is used without a null check, so a lookup returning null ends as an
            // exception and the handler's 400.
            return (provider.Put(filePath, content, create, ifExistsETag));
        }
        #endregion
    }
}
