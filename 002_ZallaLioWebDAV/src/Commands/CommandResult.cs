#region Using Directives


#endregion

namespace ZallaLio.WebDAV.Commands {
    /// <summary>
    /// The result of a processed WebDAV command
    /// </summary>
    public class CommandResult {
        /// <summary>
        /// The HTTP status code of the result
        /// </summary>
        public int ResultCode;

        /// <summary>
        /// The error text of the result
        /// </summary>
        public string ResultError;

        /// <summary>
        /// The XML body of the result
        /// </summary>
        public string ResultXML;

        /// <summary>
        /// The plain text body of the result
        /// </summary>
        public string ResultText;
    }
}
