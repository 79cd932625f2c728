/*
 * Renders the visible HyperPane children as a one-row or one-column table inside an outer div that
 * starts hidden. It also registers a startup script that calls hyperSplitter on that div, passing
 * the options serialized to JSON. During PreRender each visible pane takes its orientation from
 * Options. During Render each pane's options are tagged with its client ID and added to
 * Options.Panes before serialization. Rendering throws if the last visible pane is resizable.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.Script.Serialization;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// ParseChildren(typeof(HyperPane)) makes child markup parse as HyperPane controls, which
    /// GetVisiblePanes later picks out of Controls.
    /// </summary>
    [ToolboxData("<{0}:HyperSplitter runat=server></{0}:HyperSplitter>"), ParseChildren(typeof(HyperPane)), PersistChildren(false), ToolboxBitmap(typeof(System.Web.UI.WebControls.Image))]
    public class HyperSplitter : System.Web.UI.Control, INamingContainer
    {
        public string CssClass { get; set; }

        public HyperSplitterOptions Options { get; set; }

        public HyperSplitter()
        {
            foreach (HyperPane pane in GetVisiblePanes())
            {
                pane.isHorizontal = Options.IsHorizontal;
            }
            Options = new HyperSplitterOptions();
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            HyperController.RegisterCSSFile(Page, "HyperSplitter");
        }

        protected override void OnPreRender(EventArgs e)
        {
            // Orientation is pushed to each visible pane here, before Render, so the panes render
            // with the splitter's current Options.IsHorizontal.
            foreach (HyperPane pane in GetVisiblePanes())
            {
                pane.isHorizontal = Options.IsHorizontal;
            }
            base.OnPreRender(e);
        }

        private string OptionsString
        {
            get
            {
                List<HyperPane> panes = GetVisiblePanes();
                foreach (HyperPane ctrl in panes)
                {
                    // Each pane's options carry its ClientID, so the client script can match an
                    // entry in Panes to the td element that is given the same id.
                    ctrl.Options._ClientID = ctrl.ClientID;
                    Options.Panes.Add(ctrl.Options);
                }
                JavaScriptSerializer jss = new JavaScriptSerializer();
                return jss.Serialize(Options);
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // The script is keyed by ClientID, so each splitter instance registers its own startup
            // call; reading OptionsString here is also what fills Options.Panes.
            ClientScriptProxy.Current.RegisterStartupScript(this, this.GetType(), this.ClientID, String.Format("$(function() {{ $('#{0}').hyperSplitter({1}); }});\r\n", ClientID, OptionsString), true);
            Page.ClientScript.GetPostBackEventReference(this, ""); // enables postback on this control
            writer.WriteLine("\r\n<!-- HyperSplitter -->");
            writer.WriteLine("<div class='hsOuter {1}' id='{0}' style='visibility:hidden'>", ClientID, CssClass);
            writer.WriteLine("<table class='hsContainer' id='{0}_Container'>", ClientID);
            writer.Indent++;
            if (Options.IsHorizontal) { RenderHorizontal(writer); }
            else { RenderVertical(writer); }
            writer.Indent--;
            writer.WriteLine("</table>");
            writer.WriteLine("</div>");
        }

        private List<HyperPane> GetVisiblePanes()
        {
            List<HyperPane> panes = new List<HyperPane>();
            foreach (Control ctrl in Controls)
            {
                HyperPane pane = ctrl as HyperPane;
                // Children that are not HyperPane, and panes with Visible false, are skipped, so
                // they get no cell and no entry in the options.
                if (pane != null && pane.Visible) { panes.Add(pane); }
            }
            return panes;
        }

        private void RenderVertical(HtmlTextWriter writer)
        {
            bool lastPaneResizable = false;
            List<HyperPane> panes = GetVisiblePanes();
            foreach (HyperPane pane in panes)
            {
                writer.WriteLine("<tr>");
                writer.Indent++;
                lastPaneResizable = pane.Resizable;
                string style = "";
                // A Height of 0 leaves the style empty so the row sizes itself; a Height of 120
                // gives style 'height:120px'.
                if (pane.Height != 0) { style += String.Format("height:{0}px", pane.Height); }
                writer.WriteLine("<td class='hsVertical {2}' id='{0}' style='{1}'>", pane.ClientID, style, pane.CssClass);
                writer.Indent++;
                pane.RenderControl(writer);
                writer.Indent--;
                writer.WriteLine("</td>");
                writer.Indent--;
                writer.WriteLine("</tr>");
            }
            // The check runs after all rows are written, so the exception comes after partial
            // output; with no visible panes the flag stays false.
            if (lastPaneResizable) { throw new Exception("The last HyperPane can not be resizable"); }
        }

        private void RenderHorizontal(HtmlTextWriter writer)
        {
            bool lastPaneResizable = false;
            List<HyperPane> panes = GetVisiblePanes();
            writer.WriteLine("<tr>");
            writer.Indent++;
            foreach (HyperPane pane in panes)
            {
                lastPaneResizable = pane.Resizable;
                string style = "";
                // Works as in the vertical case, except that the panes share one row and Width
                // sets each cell's width in pixels.
                if (pane.Width != 0) { style += String.Format("width:{0}px", pane.Width); }
                writer.WriteLine("<td class='hsHorizontal {2}' id='{0}' style='{1}'>", pane.ClientID, style, pane.CssClass);
                writer.Indent++;
                pane.RenderControl(writer);
                writer.Indent--;
                writer.WriteLine("</td>");
            }
            if (lastPaneResizable) { throw new Exception("The last HyperPane can not be resizable"); }
            writer.Indent--;
            writer.WriteLine("</tr>");
        }
    }
}
