/*
 * As an HTTP module, compresses responses to requests whose content type is JSON by wrapping the
 * response filter in a gzip or deflate stream before the handler writes output.
 */
using System;
using System.Text;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.IO.Compression;


public class JsonCompressionModule : IHttpModule
{
	public JsonCompressionModule()
	{ }

	public void Dispose()
	{ }

	public void Init(HttpApplication app)
	{
		app.PreRequestHandlerExecute += new EventHandler(Compress);
	}

	private void Compress(object sender, EventArgs e)
	{
		HttpApplication app = (HttpApplication)sender;
		HttpRequest req = app.Request;
		HttpResponse res = app.Response;

		// The check looks at the request's content type, not the response's.
		if (!req.ContentType.ToLower(CultureInfo.InvariantCulture).StartsWith("application/json"))
			return;

		// Internet Explorer 6 and earlier get no compression.
		if (req.Browser.IsBrowser("IE") && (req.Browser.MajorVersion <= 6))
			return;

		string acceptEncoding = req.Headers["Accept-Encoding"];

		if (string.IsNullOrEmpty(acceptEncoding))
			return;

		acceptEncoding = acceptEncoding.ToLower(CultureInfo.InvariantCulture);

		// gzip wins when the header lists both; for example, "gzip, deflate" selects gzip. A
		// matching Content-encoding header is added for the chosen stream.
		if (acceptEncoding.Contains("gzip"))
		{
			res.Filter = new GZipStream(res.Filter, CompressionMode.Compress);
			res.AddHeader("Content-encoding", "gzip");
		}
		else if (acceptEncoding.Contains("deflate"))
		{
			res.Filter = new DeflateStream(res.Filter, CompressionMode.Compress);
			res.AddHeader("Content-encoding", "deflate");
		}
	}
}
