#region Using directives

using System;
using System.IO;
using System.Xml;
using System.Web;

#endregion

namespace ZallaLio.WebDAV.HelperClasses {
	/// <summary>
	/// Logging class for events/exceptions
	/// </summary>
	public class Logging {
		/// <summary>
		/// Logs a trace entry
		/// </summary>
		/// <param name="text">The text to record</param>
		public static void LogDetailed(string text, string email, String sessionId) {
			// Trailing line breaks are trimmed so that each entry ends cleanly. Level 10 marks
			// detailed trace entries, as opposed to 1000 for exceptions.
			WebDAVModule.OnLogEvent(new LogEventArgs(text.TrimEnd(new char[] { '\r', '\n' }), email, 10, sessionId));
		}

		/// <summary>
		/// Logs an exception text
		/// </summary>
		/// <param name="text">The exception text to log</param>
		public static void LogException(string text, String sessionId) {
			WebDAVModule.OnLogEvent(new LogEventArgs(text.TrimEnd(new char[] { '\r', '\n' }), "", 1000, sessionId));
		}

        /// <summary>
        /// Logs a request
        /// </summary>
        /// <param name="Path">The requested path</param>
        /// <param name="content">The request body</param>
        public static void LogRequest(string sessionId, string email, string Path, string IP, byte[] content, string Method, string headers) {
            // The body is decoded as ASCII, so bytes above 127 show up as '?' in the log.
            String decodedContent = System.Text.Encoding.ASCII.GetString(content);
            try {
                XmlDocument doc = new XmlDocument();
                // With the resolver set to null, no external entities or DTDs are fetched while
                // the XML is parsed for logging, and a body with a DTD is logged as it came.
                doc.XmlResolver = null;
                using (StringReader sr = new StringReader(decodedContent)) {
                    doc.Load(XmlReader.Create(sr, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit }));
                }
                using (StringWriter sw = new StringWriter()) {
                    doc.Save(sw);
                    decodedContent = sw.ToString();
                }
            } catch {
            }
            String str = "Method: " + Method + ", Path: " + Path + ", IP: " + IP + ", Email: " + email + "\r\nHeaders:\r\n" + headers + "\r\nRequest:\r\n" + decodedContent;
            Logging.LogDetailed(str, email, sessionId);
        }

        /// <summary>
        /// Logs a response
        /// </summary>
        /// <param name="code">The response code</param>
        /// <param name="text">The response text</param>
        public static void LogResponse(string sessionId, int code, string text) {
            String str = "Response (Code " + code + "):\r\n" + text;
            Logging.LogDetailed(str, "", sessionId);
        }
	}
}
