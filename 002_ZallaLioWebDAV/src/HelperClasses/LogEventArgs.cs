#region Using directives

using System;

#endregion

namespace ZallaLio.WebDAV.HelperClasses {
    /// <summary>
    /// Event arguments for a log event
    /// </summary>
    public class LogEventArgs : EventArgs {
        /// <summary>
        /// The text of the log event
        /// </summary>
        public string Text;

        public string EmailAddress;
        /// <summary>
        /// 10 is used for detailed trace entries and 1000 for exceptions.
        /// </summary>
        public int LogLevel;
        public string SessionId;

        /// <summary>
        /// Constructor for a log event
        /// </summary>
        public LogEventArgs(String Text, string EmailAddress, int LogLevel, String SessionId) {
            this.Text = Text;
            this.EmailAddress = EmailAddress;
            this.LogLevel = LogLevel;
            this.SessionId = SessionId;
        }
    }
}
