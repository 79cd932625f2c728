#region Using Directives

using System.Web;
using ZallaLio.WebDAV.ResourceProvider;
using Resources = ZallaLio.WebDAV.Resources;
using ZallaLio.WebDAV.HelperClasses;
using ZallaLio.WebDAV.Property;
using ZallaLio.WebDAV.Exceptions;

#endregion

namespace ZallaLio.WebDAV.Commands {
    /// <summary>
    /// Represents an Http DELETE command in a WebDAV context
    /// </summary>
    public class DeleteCommand : CommandBase {
        /// <summary>
        /// Constructor for an DELETE command
        /// </summary>
        public DeleteCommand(HttpApplication Context, RequestSettings settings) : base(Context, settings) { 
            
        }

        #region Request Parsing and Processing
        /// <summary>
        /// Nothing to parse for a DELETE
        /// </summary>
        public override void Parse() { 
            
        }

        /// <summary>
        /// Processes a DELETE
        /// </summary>
        public override CommandResult Process() {
            // The file path is what the provider deletes, while RelativePath only chooses the
            // provider.
            string path = this.Context.RelativeFilePath();
            ResourceProviderBase provider = WebDAVModule.OnGetProvider(new GetProviderRequestArgs(this.Context.RelativePath(), this.Context, this.RequestSettings));
            return provider.Delete(path);
        }
        #endregion
    }
}
