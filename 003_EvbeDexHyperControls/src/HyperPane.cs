using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.UI;

namespace EvbeDex.HyperControls
{
	/// <summary>
	/// A pane within a HyperSplitter control
	/// </summary>
	[Serializable]
	public class HyperPane : System.Web.UI.Control, INamingContainer
	{
        /// <summary>
        /// Decides whether a stored size goes to Width or Height, and which render branch is used.
        /// </summary>
        internal bool isHorizontal = false;
        public HyperPaneOptions Options;
        public string CssClass;

        public string ResizeCookieName { get { return Options.ResizeCookieName; } set { Options.ResizeCookieName = value; } }
        public bool Resizable { get { return Options.Resizable; } set { Options.Resizable = value; } }
        public int MinWidth { get { return Options.MinWidth; } set { Options.MinWidth = value; } }
        public int MaxWidth { get { return Options.MaxWidth; } set { Options.MaxWidth = value; } }
        /// <summary>
        /// While MinWidth or MaxWidth is still 0, setting Width fills it too, so a pane given only
        /// Width = 250 is fixed at 250. Once set, later Width changes do not move them.
        /// </summary>
        public int Width { get { return Options.Width; } set { Options.Width = value; if (MinWidth == 0) MinWidth = value; if (MaxWidth == 0) MaxWidth = value; } }
        public int MinHeight { get { return Options.MinHeight; } set { Options.MinHeight = value; } }
        public int MaxHeight { get { return Options.MaxHeight; } set { Options.MaxHeight = value; } }
        /// <summary>
        /// Same rule as Width, applied to the height limits.
        /// </summary>
        public int Height { get { return Options.Height; } set { Options.Height = value; if (MinHeight == 0) MinHeight = value; if (MaxHeight == 0) MaxHeight = value; } }

		/// <summary>
		/// Constructor for HyperPane
		/// </summary>
		public HyperPane()
		{
            Options = new HyperPaneOptions();
		}

        /// <summary>
        /// Gets the usable value from a given Cookie value
        /// </summary>
        /// <param name="cookie">The cookie to get the value of</param>
        /// <returns>The value of a given cookie that is usable</returns>
        public static string GetCookieValue(HttpCookie cookie)
        {
            // A missing cookie or empty value gives null.
            if (cookie != null && cookie.Value.HasValue())
            {
                string v = cookie.Value;
                // The 6-character "OPERA:" prefix is stripped and %22 turned back into quotes, so
                // OPERA:{%22a%22:%22150%22} becomes {"a":"150"}.
                if (cookie.Value.StartsWith("OPERA:"))
                {
                    v = v.Substring(6).Replace("%22", "\"");
                }
                return v;
            }
            return null;
        }

        /// <summary>
        /// Clears a cookie value
        /// </summary>
        /// <param name="Request">The request that contains the cookie</param>
        /// <param name="name">The name of the cookie</param>
        public static void ClearCookieHashValue(HttpRequest Request, string name)
        {
            // Any failure, such as a value that is not a JSON object of strings, is swallowed and
            // the cookie is left unchanged.
            try
            {
                // All panes share this one cookie, a JSON object of string pairs keyed by
                // ResizeCookieName.
                HttpCookie cookie = Request.Cookies["STHashCookie"];

                if (cookie != null && cookie.Value != null)
                {
                    JavaScriptSerializer js = new JavaScriptSerializer();
                    var dict = js.Deserialize<Dictionary<string, string>>(GetCookieValue(cookie));
                    if (dict.ContainsKey(name))
                    {
                        dict.Remove(name);
                    }

                    // The remaining pairs are written back, so other panes' entries are kept.
                    cookie = new HttpCookie("STHashCookie") { Value = js.Serialize(dict) };
                    HttpContext.Current.Response.Cookies.Add(cookie);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Gets a value from a hashtable cookie
        /// </summary>
        /// <param name="Request">The request that contains the cookie</param>
        /// <param name="name">The name of the cookie</param>
        /// <returns>A string containing the value of the cookie</returns>
        private static string GetCookieHashValue(HttpRequest Request, string name)
        {
            // Failures give an empty string, the same as a missing name.
            try
            {
                HttpCookie cookie = Request.Cookies["STHashCookie"];
                if (cookie != null && cookie.Value != null)
                {
                    JavaScriptSerializer js = new JavaScriptSerializer();
                    var dict = js.Deserialize<Dictionary<string, string>>(GetCookieValue(cookie));
                    if (dict.ContainsKey(name))
                    {
                        return dict[name];
                    }
                }
            }
            catch { }
            return "";
        }

        /// <summary>
        /// Raises the prerender event
        /// </summary>
        /// <param name="e">Event args</param>
        protected override void OnPreRender(EventArgs e)
        {
            if (ResizeCookieName.HasValue())
            {
                string hashString = GetCookieHashValue(Page.Request, ResizeCookieName);
                if (!hashString.IsNullOrEmpty())
                {
                    int val = 200;
                    // A non-numeric stored value is ignored and the configured size stays.
                    if (int.TryParse(hashString, out val))
                    {
                        // Going through the property means empty min and max limits are filled
                        // with the stored size as well.
                        if (isHorizontal) Width = val;
                        else Height = val;
                    }
                }
            }
            base.OnPreRender(e);
        }

		/// <summary>
		/// Causes rendering of the control and writing the output to the HTML stream
		/// </summary>
		/// <param name="writer">The output writer</param>
        protected override void Render(HtmlTextWriter writer)
        {
            // Horizontal panes get a fixed pixel width at full height. Vertical panes get full
            // width, with no height set here.
            if (isHorizontal)
            {
                writer.WriteLine("<div class='hsContent' style='height:100%;width:{1}px;' id='{0}_Content'>", ClientID, Width);
                writer.Indent++;
                base.Render(writer);
                writer.Indent--;
                writer.WriteLine("</div>");
            }
            else
            {
                writer.WriteLine("<div class='hsContent' style='width:100%;' id='{0}_Content'>", ClientID);
                writer.Indent++;
                base.Render(writer);
                writer.Indent--;
                writer.WriteLine("</div>");
            }
        }
	}
}
