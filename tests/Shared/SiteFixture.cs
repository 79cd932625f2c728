using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ZallaLio.Tests
{
    /// <summary>
    /// Starts web/run on a free loopback port for the tests of one class and stops it after them.
    /// </summary>
    public sealed class SiteFixture : IDisposable
    {
        private readonly Process _run;
        public readonly string SiteDir;
        public readonly string BaseUrl;

        public SiteFixture()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "ZallaLio.sln")))
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            SiteDir = Path.Combine(dir, "web");
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            BaseUrl = "http://127.0.0.1:" + port + "/";
            _run = Process.Start(new ProcessStartInfo("bash", "\"" + Path.Combine(SiteDir, "run") + "\" " + port) { UseShellExecute = false });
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
                response.Content.LoadIntoBufferAsync().Wait();
                return response;
            }
        }

        public static string Text(HttpResponseMessage response)
        {
            return response.Content.ReadAsStringAsync().Result;
        }

        public void Dispose()
        {
            Process.Start("kill", "-TERM " + _run.Id).WaitForExit();
            _run.WaitForExit(15000);
        }
    }
}
