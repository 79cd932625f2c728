using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;

/// <summary>
/// String, JSON and web control helpers the controls use without a using directive.
/// </summary>
public static class ExtensionMethods
{
	public static bool HasValue(this string value)
	{
		return !string.IsNullOrEmpty(value);
	}

	public static bool IsNullOrEmpty(this string value)
	{
		return string.IsNullOrEmpty(value);
	}

	/// <summary>
	/// Splits on the separator and trims each part; empty parts are dropped.
	/// </summary>
	public static string[] SplitAndTrim(this string value, char separator)
	{
		if (value == null)
			return new string[0];
		return value.Split(separator).Select(s => s.Trim()).Where(s => s.Length > 0).ToArray();
	}

	/// <summary>
	/// Culture-invariant comparison that ignores case; a null string equals only null.
	/// </summary>
	public static bool EqualsInvariant(this string value, string other)
	{
		return string.Equals(value, other, StringComparison.InvariantCultureIgnoreCase);
	}

	public static bool StartsWithInvariant(this string value, string start)
	{
		return value != null && value.StartsWith(start, StringComparison.InvariantCultureIgnoreCase);
	}

	public static int IndexOfInvariant(this string value, string find)
	{
		return value.IndexOf(find, StringComparison.InvariantCultureIgnoreCase);
	}

	public static string Join(this string[] values, string separator)
	{
		return string.Join(separator, values);
	}

	/// <summary>
	/// Serializes the object as JSON; with cleanText the &amp;#8364; token becomes the euro sign.
	/// </summary>
	public static string ToJson(this object obj, Type type = null, bool cleanText = false)
	{
		var serializer = new JavaScriptSerializer();
		var json = new System.Text.StringBuilder();
		serializer.Serialize(obj, json);
		return cleanText ? json.Replace("&#8364;", "\u20AC").ToString() : json.ToString();
	}

	/// <summary>
	/// Drops what was written so far: the writer's own text, or the current response's output.
	/// </summary>
	public static void Clear(this HtmlTextWriter writer)
	{
		writer.Flush();
		var inner = writer.InnerWriter as StringWriter;
		if (inner != null)
			inner.GetStringBuilder().Clear();
		else if (HttpContext.Current != null)
			HttpContext.Current.Response.ClearContent();
	}

	public static void Add(this ListItemCollection items, string text, string value)
	{
		items.Add(new ListItem(text, value));
	}
}
