using System;
using System.Web.UI;
using System.Web.Script.Serialization;

/// <summary>
/// Adds Json output to a WebPage
/// </summary>
public static class JsonPrinter
{

	/// <summary>
	/// Clears the writer and adds raw JSON from an object.
	/// The result is not wrapped in < {jsonBytes} >.
	/// </summary>
	/// <param name="obj">The object to turn to JSON.</param>
	/// <param name="writer">The writer to write the JSON to.</param>
	/// <param name="type">Optional parameter of the known type to serialize.</param>
	/// <param name="cleanText">Determines whether or not to handle special &#8364; tokens</param>
	public static void RawJson(this object obj, HtmlTextWriter writer, Type type = null, bool cleanText = false)
	{
		// Discards anything already written, so the output holds only this JSON. Flush then pushes
		// it out.
		writer.Clear();
		writer.WriteLine(obj.ToJson(type, cleanText));
		writer.Flush();
	}
}
