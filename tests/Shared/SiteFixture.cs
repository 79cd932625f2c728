/*
 * Finds the solution folder by walking up from the test binaries, runs web/run through bash on a
 * free loopback port and waits until the site answers. The constructor must finish before Send or
 * PostBack, since it sets BaseUrl and, when given a pages folder, points SiteDir at a temporary
 * copy that Dispose deletes after stopping the process. Send buffers each response so callers can
 * read it after the client is disposed, and PostBack builds on Send to replay a page's hidden
 * fields.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Web;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace ZallaLio.Tests
{
    /// <summary>
    /// Starts web/run on a free loopback port for the tests of one class and stops it after them.
    /// With test pages, it runs a copy of web/ that also holds them.
    /// </summary>
    public class SiteFixture : IDisposable
    {
        /// <summary>
        /// The bash process started for the site; Dispose signals it by its id.
        /// </summary>
        private readonly Process _run;
        /// <summary>
        /// True only when SiteDir is a temporary copy that Dispose must delete.
        /// </summary>
        private readonly bool _copy;
        public readonly string SiteDir;
        public readonly string BaseUrl;

        public SiteFixture() : this(null)
        {
        }

        protected SiteFixture(string pagesDir)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // TrimEnd matters: GetDirectoryName of "/a/b/" is "/a/b", so without it the loop would
            // never climb. It stops at the first folder holding ZallaLio.sln.
            while (!File.Exists(Path.Combine(dir, "ZallaLio.sln")))
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            SiteDir = Path.Combine(dir, "web");
            if (pagesDir != null)
            {
                _copy = true;
                string copy = Path.Combine(Path.GetTempPath(), "site-" + Guid.NewGuid().ToString("N"));
                foreach (string file in Directory.GetFiles(SiteDir, "*", SearchOption.AllDirectories))
                {
                    // Path below SiteDir without the separator, e.g. "Controls.aspx" or "obj/x".
                    string relative = file.Substring(SiteDir.Length + 1);
                    // Any top-level entry whose name starts with obj or App_Data is left out of
                    // the copy.
                    if (relative.StartsWith("obj") || relative.StartsWith("App_Data"))
                        continue;
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(copy, relative)));
                    File.Copy(file, Path.Combine(copy, relative));
                }
                // Only files directly in pagesDir are copied, into the site root; File.Copy does
                // not overwrite, so a page named like a site file throws.
                foreach (string page in Directory.GetFiles(pagesDir))
                    File.Copy(page, Path.Combine(copy, Path.GetFileName(page)));
                SiteDir = copy;
            }
            // Port 0 lets the system pick a free port, and the listener is stopped so the site can
            // bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            BaseUrl = "http://127.0.0.1:" + port + "/";
            // The run script path is quoted for spaces, and the port is its only argument.
            _run = Process.Start(new ProcessStartInfo("bash", "\"" + Path.Combine(SiteDir, "run") + "\" " + port) { UseShellExecute = false });
            // Polls up to 240 times, 500 ms apart, about two minutes. A 502 means not ready, a
            // failed connection surfaces from .Result as AggregateException and is retried, and
            // any other status counts as up.
            for (int i = 0; i < 240; i++)
            {
                try
                {
                    if ((int)Send("OPTIONS", "WebDAV/").StatusCode != 502)
                        return;
                }
                catch (AggregateException) { }
                Thread.Sleep(500);
            }
            throw new TimeoutException("web/run did not answer");
        }

        /// <summary>
        /// Sends a request with Basic credentials, unless user is null.
        /// </summary>
        public HttpResponseMessage Send(string method, string path, string body = null, string user = "alice@example.com", string password = "secret", string depth = null, string contentType = "text/xml", string acceptEncoding = null, string header = null, string headerValue = null)
        {
            // Decompression is off so compressed bodies and their Content-Encoding reach the
            // caller as sent.
            using (var client = new HttpClient(new HttpClientHandler { AutomaticDecompression = DecompressionMethods.None }))
            {
                var request = new HttpRequestMessage(new HttpMethod(method), BaseUrl + path);
                if (user != null)
                    request.Headers.Add("Authorization", "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password)));
                if (depth != null)
                    request.Headers.Add("Depth", depth);
                if (acceptEncoding != null)
                    request.Headers.Add("Accept-Encoding", acceptEncoding);
                if (header != null)
                    request.Headers.Add(header, headerValue);
                if (body != null)
                    request.Content = new StringContent(body, Encoding.UTF8, contentType);
                var response = client.SendAsync(request).Result;
                // Buffering the body lets it be read after the client and handler are disposed.
                response.Content.LoadIntoBufferAsync().Wait();
                return response;
            }
        }

        /// <summary>
        /// Posts the page back as a browser would: its hidden state fields from a first GET, then
        /// the given fields.
        /// </summary>
        public string PostBack(string path, Dictionary<string, string> fields)
        {
            string page = Text(Send("GET", path, user: null));
            var form = new Dictionary<string, string>();
            // Picks up only hidden inputs named "__" plus capitals with attributes in exactly this
            // order; values are HTML-decoded because they sat in an attribute. The given fields
            // come after and override matching keys.
            foreach (Match hidden in Regex.Matches(page, "<input type=\"hidden\" name=\"(__[A-Z]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
                form[hidden.Groups[1].Value] = HttpUtility.HtmlDecode(hidden.Groups[2].Value);
            foreach (var field in fields)
                form[field.Key] = field.Value;
            // A separate client with default settings posts the form URL-encoded and without
            // credentials.
            using (var client = new HttpClient())
                return client.PostAsync(BaseUrl + path, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
        }

        public static string Text(HttpResponseMessage response)
        {
            return response.Content.ReadAsStringAsync().Result;
        }

        public void Dispose()
        {
            // Sends TERM through kill, waits for it, then gives the process up to 15 seconds to
            // exit before the copy is removed.
            Process.Start("kill", "-TERM " + _run.Id).WaitForExit();
            _run.WaitForExit(15000);
            if (_copy)
                Directory.Delete(SiteDir, true);
        }
    }
}
