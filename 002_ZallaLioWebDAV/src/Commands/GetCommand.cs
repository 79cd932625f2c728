/*
 * Answers a GET by letting the provider chosen for the request's directory path return the
 * resource at the full relative file path; there is no body to parse.
 */
using ZallaLio.WebDAV;
using ZallaLio.WebDAV.ResourceProvider;
using System.Web;
using ZallaLio.WebDAV.HelperClasses;

namespace ZallaLio.WebDAV.Commands
{
	/// <summary>
	/// The GET command for WebDAV.  Fetches a resource.
	/// </summary>
	public class GetCommand : CommandBase
	{
		public GetCommand(HttpApplication Context, RequestSettings settings)
			: base(Context, settings)
		{
		}

		public override void Parse()
		{
		}

		public override CommandResult Process()
		{
		    string path = Context.RelativeFilePath();

		    var args = new GetProviderRequestArgs(Context.RelativePath(), Context, RequestSettings);
		    var provider = WebDAVModule.OnGetProvider(args);
		    return provider.Get(path);
		}
	}
}
