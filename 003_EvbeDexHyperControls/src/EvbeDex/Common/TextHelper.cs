using System;
using System.Text;

namespace EvbeDex.Common
{
    public static class TextHelper
    {
        /// <summary>
        /// Puts a &lt;wbr&gt; into every run of more than run characters without a space, so long
        /// words can break. Tags and entities are copied as they are and not counted.
        /// </summary>
        public static string InsertWBRsIntoHtml(string html, int run)
        {
            if (string.IsNullOrEmpty(html))
                return html;
            var result = new StringBuilder(html.Length);
            int count = 0;
            for (int i = 0; i < html.Length; i++)
            {
                char c = html[i];
                int end = c == '<' ? html.IndexOf('>', i) : c == '&' ? html.IndexOf(';', i) : -1;
                if (end > i)
                {
                    result.Append(html, i, end - i + 1);
                    count = c == '<' ? 0 : count + 1;
                    i = end;
                    continue;
                }
                count = char.IsWhiteSpace(c) ? 0 : count + 1;
                if (count > run)
                {
                    result.Append("<wbr>");
                    count = 1;
                }
                result.Append(c);
            }
            return result.ToString();
        }

        /// <summary>
        /// The text cut to at most length characters.
        /// </summary>
        public static string SizeDownString(string text, int length)
        {
            if (text == null || text.Length <= length)
                return text;
            return text.Substring(0, length);
        }
    }

    /// <summary>
    /// A time span shown to the minute: hours:minutes.
    /// </summary>
    public class TimeSpanMinutesOnly
    {
        private readonly TimeSpan _span;

        public TimeSpanMinutesOnly(TimeSpan span)
        {
            _span = span;
        }

        public override string ToString()
        {
            return string.Format("{0}{1}:{2:00}", _span < TimeSpan.Zero ? "-" : "", (int)Math.Abs(_span.TotalHours), Math.Abs(_span.Minutes));
        }
    }

    /// <summary>
    /// A time span shown to the second: hours:minutes:seconds.
    /// </summary>
    public class TimeSpanSecondsOnly
    {
        private readonly TimeSpan _span;

        public TimeSpanSecondsOnly(TimeSpan span)
        {
            _span = span;
        }

        public override string ToString()
        {
            return string.Format("{0}{1}:{2:00}:{3:00}", _span < TimeSpan.Zero ? "-" : "", (int)Math.Abs(_span.TotalHours), Math.Abs(_span.Minutes), Math.Abs(_span.Seconds));
        }
    }
}
