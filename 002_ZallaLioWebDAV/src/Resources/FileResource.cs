#region Using directives


#endregion

namespace ZallaLio.WebDAV.Resources {
    /// <summary>
    /// Represents a single file on a WebDAV provider/architecture
    /// </summary>
    public class FileResource : WebDAVResource {
        /// <summary>
        /// Creates a new WebDAV file resource
        /// </summary>
        public FileResource() {
            
        }
    }
}
