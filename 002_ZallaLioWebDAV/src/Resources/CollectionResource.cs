#region Using directives


using ZallaLio.WebDAV.Resources;
using ZallaLio.WebDAV.HelperClasses;
using ZallaLio.WebDAV.Exceptions;
using ZallaLio.WebDAV.Commands;
using ZallaLio.WebDAV.ResourceProvider;
using ZallaLio.WebDAV.Property;
using ZallaLio.WebDAV.Types;

#endregion

namespace ZallaLio.WebDAV.Resources {
    /// <summary>
    /// Represents a collection of files (or a descendant) on a WebDAV provider/architecture
    /// </summary>
    public class CollectionResource : WebDAVResource {
        /// <summary>
        /// Creates a new WebDAV Collection at the specified location
        /// </summary>
        public CollectionResource() {
            
        }
    }
}
