/*
 * Renders a div around HyperPageView children and tracks which one is shown through a hidden field
 * that posts back with the form. Before rendering, a non-empty hidden value selects the page view
 * whose ClientID matches it and deselects the other page views.
 */
using System;
using System.Drawing;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.HyperControls
{
	[
		ToolboxData("<{0}:HyperMultiPage runat=server></{0}:HyperMultiPage>"),
		ParseChildren(typeof (HyperPageView)),
		ToolboxBitmap(typeof(System.Web.UI.WebControls.Image)),
		PersistChildren(false)
	]
	public class HyperMultiPage : Control
	{
		public HiddenField VisiblePage;
		public string CssClass { get; set; }
		public HyperMultiPage()
		{
            // Added as a child at construction, so the hidden field renders inside the div along
            // with the page views.
            VisiblePage = new HiddenField {ID = "VisiblePage"};
		    Controls.Add(VisiblePage);
			CssClass = "";
		}

		protected override void OnPreRender(System.EventArgs e)
		{
			base.OnPreRender(e);

			// An empty value leaves each page view's Selected flag as markup or code set it.
			if (VisiblePage.Value.HasValue())
			{
				foreach (Control c in Controls)
				{
					if(c is HyperPageView)
						((HyperPageView)c).Selected = c.ClientID == VisiblePage.Value;
				}
			}
		}

		protected override void Render(HtmlTextWriter writer)
		{
			// The returned string is discarded. The call is made so that the page emits its
			// postback script.
			Page.ClientScript.GetPostBackEventReference(this, "");
			
			writer.WriteLine("\r\n<!-- HyperMultiPage -->");
			writer.WriteLine("<div class='{1}' id='{0}'>", ClientID, CssClass);
			writer.Indent += 1;

			RenderChildren(writer);

			writer.Indent -= 1;
			writer.WriteLine("</div>");
		}
	}
}
