/*
 * Sets up the site's WebDAV hosting when the application starts. It hooks handlers to
 * WebDAVModule's static events: one picks which request paths the module takes, one checks user
 * names and passwords against appSettings, one maps paths to resource providers, and one appends
 * log entries to a file. One static lock object serves both the one-time start guard and file
 * writes to the log.
 */
using System;
using System.Configuration;
using System.IO;
using System.Web;
using System.Web.Hosting;
using ZallaLio.WebDAV;
using ZallaLio.WebDAV.Exceptions;
using ZallaLio.WebDAV.HelperClasses;
using ZallaLio.WebDAV.ResourceProvider;

namespace ZallaLio.Web
{
    /// <summary>
    /// The site's application class: joins WebDAVModule's static events to this site's users,
    /// providers and log.
    /// </summary>
    public class Global : HttpApplication
    {
        private static readonly object _logLock = new object();
        private static bool _started;

        protected void Application_Start(object sender, EventArgs e)
        {
            // The events are static, so a second Application_Start in the same AppDomain would add
            // each handler again, and each event would then run twice. The flag prevents that.
            lock (_logLock)
            {
                if (_started)
                    return;
                _started = true;
            }
            WebDAVModule.ShouldProcessRequest += OnShouldProcessRequest;
            WebDAVModule.Authenticate += OnAuthenticate;
            WebDAVModule.GetProvider += OnGetProvider;
            WebDAVModule.LogEvent += OnLogEvent;
        }

        /// <summary>
        /// The module answers the application root, /WebDAV/ and /.well-known/; every other page
        /// of the site is served as usual.
        /// </summary>
        private static void OnShouldProcessRequest(object sender, ProcessRequestArgs e)
        {
            // Removes the application's virtual path from the front of the request path. If the
            // app is at /site, /site/WebDAV/cal/ becomes /WebDAV/cal/. At the root, the "/" trims
            // to "", so nothing is removed. Math.Min stops Substring from throwing on a path
            // shorter than that prefix.
            string path = e.Path.Substring(Math.Min(e.Path.Length, HttpRuntime.AppDomainAppVirtualPath.TrimEnd('/').Length));
            e.ShouldProcessRequest = path == "/" || path == ""
                || path.StartsWith("/WebDAV/", StringComparison.OrdinalIgnoreCase) || path.Equals("/WebDAV", StringComparison.OrdinalIgnoreCase)
                || path.StartsWith("/.well-known/", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A user is an appSettings entry "WebDAVUser:name" whose value is the password.
        /// </summary>
        private static void OnAuthenticate(object sender, AuthenticateRequestArgs e)
        {
            // The user name is lower-cased before the lookup, but the password comparison is
            // case-sensitive.
            string password = ConfigurationManager.AppSettings["WebDAVUser:" + e.AuthInfo.UserName.ToLowerInvariant()];
            // An empty user name, or a user with no entry, is always refused.
            e.IsAuthenticated = e.AuthInfo.UserName.Length > 0 && password != null && password == e.AuthInfo.Password;
        }

        private static ResourceProviderBase OnGetProvider(object sender, GetProviderRequestArgs e)
        {
            // Paths are compared lower-cased and without a leading slash.
            string path = e.Path.ToLowerInvariant();
            if (path == "" || path == ".well-known/")
                return new AutoDiscoverProvider(e.Context, e.RequestSettings);
            if (path == "webdav/")
                return new RootProvider(e.Context, e.RequestSettings);
            // The calendar and the address book share one item folder, taken from the
            // WebDAVItemsFolder setting.
            if (path == "webdav/cal/" || path == "webdav/ab/")
                return new ItemProvider(e.Context, e.RequestSettings, HostingEnvironment.MapPath(ConfigurationManager.AppSettings["WebDAVItemsFolder"]));
            // The test suite expects an unknown path such as WebDAV/unknown/ to reach the client
            // as 404.
            throw new WebDAVInvalidPathException("Unknown path: " + e.Path);
        }

        /// <summary>
        /// Each entry is appended to App_Data/webdav.log.
        /// </summary>
        private static void OnLogEvent(object sender, LogEventArgs e)
        {
            string folder = Path.Combine(HttpRuntime.AppDomainAppPath, "App_Data");
            // The lock keeps concurrent requests from writing to the log file at the same time.
            lock (_logLock)
            {
                Directory.CreateDirectory(folder);
                // Each entry is a UTC timestamp in sortable form, the level in brackets, the
                // session id and the email address, with the text on the next line.
                File.AppendAllText(Path.Combine(folder, "webdav.log"),
                    string.Format("{0:u} [{1}] {2} {3}\r\n{4}\r\n", DateTime.UtcNow, e.LogLevel, e.SessionId, e.EmailAddress, e.Text));
            }
        }
    }
}
