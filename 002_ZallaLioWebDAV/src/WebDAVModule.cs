/*
 * Hooks into the ASP.NET pipeline to gate and serve WebDAV requests. On AuthenticateRequest it
 * lets ShouldProcessRequest handlers skip a path, decodes the Authorization header and asks
 * Authenticate handlers to accept it. It then either logs the request and runs it through
 * WebDAVRequestHandler, or answers 401. On EndRequest, a 401 written by DenyRequest gets a Basic
 * challenge. Static events let the host supply the resource provider, the authentication check and
 * logging, and commands reach the provider through OnGetProvider.
 */
using System;
using System.Web;
using ZallaLio.WebDAV.HelperClasses;
using ZallaLio.WebDAV.Commands;
using ZallaLio.WebDAV.ResourceProvider;

namespace ZallaLio.WebDAV
{
    public class WebDAVModule : IHttpModule
    {
        private HttpApplication _context;
		private WebDAVRequestHandler _handler;

        private HttpApplication Context
        {
            get { return _context; }
        }

        #region Events

			#region GetProvider

			public static event GetProviderEventHandler GetProvider;
			public delegate ResourceProviderBase GetProviderEventHandler(object sender, GetProviderRequestArgs e);

			/// <summary>
			/// Returns null when no handler is attached; with several handlers attached, the value
			/// of the last one invoked is returned.
			/// </summary>
			internal static ResourceProviderBase OnGetProvider(GetProviderRequestArgs e)
			{
				if (GetProvider == null)
					return null;

				return GetProvider(null, e);
			}

			#endregion

			#region LogEvent

			public static event LogEventHandler LogEvent;
			public delegate void LogEventHandler(object sender, LogEventArgs e);

			internal static void OnLogEvent(LogEventArgs e)
			{
				if (LogEvent != null)
					LogEvent(null, e);
			}

			#endregion

			#region ShouldProcessRequest

			public static event ProcessRequestEventHandler ShouldProcessRequest;
			public delegate void ProcessRequestEventHandler(object sender, ProcessRequestArgs e);

			private void OnShouldProcessRequest(ProcessRequestArgs e)
			{
				if (ShouldProcessRequest != null)
					ShouldProcessRequest(this, e);
			}

			#endregion

			#region Authenticate

			public static event AuthenticateEventHandler Authenticate;
			public delegate void AuthenticateEventHandler(object sender, AuthenticateRequestArgs e);
			
			private void OnAuthenticate(AuthenticateRequestArgs e)
			{
				if (Authenticate != null)
					Authenticate(this, e);
			}

			#endregion

        #endregion // Events

        #region IHttpModule Members

        public void Dispose()
        {
        }

		public static void DoSomething()
        {
        }

        /// <summary>
        /// Keeps the application so the handlers can use its Request and Response; each module
        /// instance has its own WebDAVRequestHandler.
        /// </summary>
        public void Init(HttpApplication context)
        {
            _handler = new WebDAVRequestHandler();
            context.AuthenticateRequest += new EventHandler(context_AuthenticateRequest);
            context.BeginRequest += new EventHandler(context_BeginRequest);
            context.EndRequest += new EventHandler(context_EndRequest);
            _context = context;
        }

        #endregion

		#region Event Handlers

		private void context_BeginRequest(object sender, EventArgs e)
		{
		}

		private void context_EndRequest(object sender, EventArgs e)
		{
			// Matches exactly the status and description DenyRequest sets, so other 401 responses
			// are left alone.
			if (Context.Response.StatusCode == 401 && Context.Response.StatusDescription == "Access Denied")
			{
				// Side-step the authentication request since IIS is not going to do it for us since it now is 
				// always challenging mode. If we didn't do this, every time the client gets a 401 response, they would 
				// prompt for credentials and resend the request with Digest authenthication which we don't handle. 
				Context.Response.AppendHeader("WWW-Authenticate", "Basic realm=\"\"");
			}
		}

		private void context_AuthenticateRequest(object sender, EventArgs e)
		{
			var requestArgs = new ProcessRequestArgs(Context.Request.Path);
			OnShouldProcessRequest(requestArgs);
			// Only an explicit false from the flag hands the request back to the rest of the
			// pipeline untouched.
			if (requestArgs.ShouldProcessRequest == false)
				return;

			string authentication = Context.Request.Headers["Authorization"];
			bool authenticated = false;
			AuthenticationInfo info = null;
			string username = "unknown";
			// Without an Authorization header no Authenticate handler is raised and the request is
			// denied.
			if (authentication.HasValue())
			{
				info = new AuthenticationInfo(authentication);
				var authArgs = new AuthenticateRequestArgs(info);
				OnAuthenticate(authArgs);
				// Whether access is granted rests entirely on IsAuthenticated as the Authenticate
				// handlers leave it.
				authenticated = authArgs.IsAuthenticated;
				username = info.UserName;
			}
			if (authenticated)
			{
				LogRequest(username);
				AllowRequest(info);
			}
			else
				DenyRequest();
		}

		#endregion Event Handlers

		#region Helpers

			private void AllowRequest(AuthenticationInfo authInfo)
			{
				RequestSettings settings = new RequestSettings { AuthenticationInfo = authInfo };
				// The command's result code becomes the HTTP status; the body is the XML if
				// present, else the text, else the error, and CompleteRequest ends the pipeline
				// after it is written.
				CommandResult result = _handler.ProcessRequest(Context, settings);
			    Context.Response.StatusCode = result.ResultCode;
				// The application's hash code serves as an id that pairs this response log entry
				// with the one LogRequest wrote.
				string id = Context.GetHashCode().ToString();
				if (result.ResultXML.HasValue())
				{
					Logging.LogResponse(id, result.ResultCode, result.ResultXML);
					Context.Response.Write(result.ResultXML);
				}
				else if (result.ResultText.HasValue())
				{
					Logging.LogResponse(id, result.ResultCode, result.ResultText);
					Context.Response.Write(result.ResultText);
				}
				else
				{
					Logging.LogResponse(id, result.ResultCode, result.ResultError);
					Context.Response.Write(result.ResultError);
				}
				Context.CompleteRequest();
			}

			private void DenyRequest()
			{
				Context.Response.StatusCode = 401;
				Context.Response.StatusDescription = "Access Denied";
				Context.Response.Write("401 Access Denied");
				Context.CompleteRequest();
			}

			private void LogRequest(string email)
			{
                string queryStr = Context.Request.QueryString.ToString();
                var headerValues = HttpUtility.ParseQueryString(string.Empty);
                headerValues.Add(Context.Request.Headers);
                // Authorization is dropped so the encoded credentials never reach the log; the
                // remaining headers are written one name=value per line.
                headerValues.Remove("Authorization");
                string headers = HttpUtility.UrlDecode(headerValues.ToString().Replace("&", "\r\n"));
                byte[] bodyBytes = new byte[Context.Request.InputStream.Length];
                Context.Request.InputStream.Read(bodyBytes, 0, (int)Context.Request.InputStream.Length);
                // The body is copied for the log and the stream rewound, so the command later
                // reads it from the start.
                Context.Request.InputStream.Seek(0, System.IO.SeekOrigin.Begin); // Otherwise client gets upset about file size

                string id = Context.GetHashCode().ToString();
                Logging.LogRequest(id, email, Context.Request.Path, Context.Request.UserHostAddress, bodyBytes, Context.Request.HttpMethod, headers);
		    }
		#endregion
    }
}
