using System.Web;

namespace EvbeDex.Common.XSS
{
    /// <summary>
    /// Encodes text for the place it is written to in a page.
    /// </summary>
    public static class XSSHelper
    {
        /// <summary>
        /// For a quoted JavaScript string.
        /// </summary>
        public static string SanitizeForScript(string text)
        {
            return HttpUtility.JavaScriptStringEncode(text ?? "");
        }

        /// <summary>
        /// For a quoted HTML attribute, single or double.
        /// </summary>
        public static string SanitizeForAttribute(string text)
        {
            return HttpUtility.HtmlEncode(text ?? "").Replace("'", "&#39;");
        }

        public static string SanitizeForHtml(string text)
        {
            return HttpUtility.HtmlEncode(text ?? "");
        }
    }
}
