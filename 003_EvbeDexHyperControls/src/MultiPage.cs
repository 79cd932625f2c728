/*
 * Wraps its HyperPageView children in one div carrying the control's ClientID and CssClass, and
 * indents the child markup. Unlike HyperMultiPage, it tracks no visible page.
 */
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.HyperControls
{
	#region MultiPage

	[
		ToolboxData("<{0}:MultiPage runat=server></{0}:MultiPage>"),
		ParseChildren(typeof (HyperPageView)),
		ToolboxBitmap(typeof (System.Web.UI.WebControls.Image))
	]
	public class MultiPage : Control
	{
		public MultiPage()
		{
			CssClass = "";
		}

		public string CssClass { get; set; }

		protected override void Render(HtmlTextWriter writer)
		{
			writer.WriteLine("\r\n<!-- MultiPage -->");

			writer.WriteLine("<div class='{1}' id='{0}'>", ClientID, CssClass);
			writer.Indent += 1;

			RenderChildren(writer);

			writer.Indent -= 1;
			writer.WriteLine("</div>");
		}
	}
	#endregion
}
