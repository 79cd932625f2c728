using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Drawing;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// Sub element to be added to a HyperView.  Can contain html or controls to be rendered
    /// between the start and end of the control
    /// </summary>
    [ToolboxBitmap(typeof(System.Web.UI.WebControls.Image))]
    [ToolboxData("<{0}:HyperPageView runat=server></{0}:HyperPageView>")]
    [ParseChildren(false), PersistChildren(true)]
    public class HyperPageView : WebControl
    {
        internal bool Selected { get; set; }

        /// <summary>
        /// Set when a control on this view holds a value the user has still to save.
        /// </summary>
        public bool IsCurrentDirty { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            // Every view is rendered, and unselected views are hidden with display:none so client
            // script can switch views without a postback.
            if (Selected)
                writer.WriteLine("<div id='{0}' class='{1}' >", this.ClientID, this.CssClass);
            else
                writer.WriteLine("<div id='{0}' class='{1}' style='display:none'>", this.ClientID, this.CssClass);
            writer.Indent++;
            RenderContents(writer);
            writer.Indent--;
            writer.WriteLine("</div>");

        }
    }
}
