/*
 * A tab item that keeps its text, resource key, selection, enabled flag and page view ID in
 * control state. It renders itself as one list item when its owner calls Render, and the displayed
 * text comes from the global resource named by ResourceID when that is set, or from Text
 * otherwise.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using EvbeDex.Common;

namespace EvbeDex.HyperControls
{
    [ToolboxData("<{0}:HyperTabItem runat=server></{0}:HyperTabItem>"), PersistChildren(false), ToolboxBitmap(typeof(System.Web.UI.WebControls.Image)), ParseChildren(true)]
    public sealed class HyperTabItem : System.Web.UI.Control, INamingContainer
    {
        public string Text { get; set; }
        public string ClientSideCommand { get; set; }
        public string ResourceID { get; set; }
        public bool Selected { get; internal set; }
        public bool Enabled { get; set; }
        public string PageViewID { get; set; }

        public HyperTabItem()
        {
            Enabled = true;
        }

        protected override void OnInit(EventArgs e)
        {
            // Registering for control state is what makes ASP.NET call SaveControlState and
            // LoadControlState for this item across postbacks.
            Page.RegisterRequiresControlState(this);
            base.OnInit(e);
        }

        protected override void LoadControlState(object savedState)
        {
            Dictionary<string, object> ctrlState = savedState as Dictionary<string, object>;
            // The keys and types must match those written by SaveControlState; a null state or a
            // missing key throws here.
            this.Enabled = (bool)ctrlState["Enabled"];
            this.Text = (string)ctrlState["Text"];
            this.ResourceID = (string)ctrlState["ResourceID"];
            this.Selected = (bool)ctrlState["Selected"];
            this.PageViewID = (string)ctrlState["PageViewID"];
        }

        protected override object SaveControlState()
        {
            return new Dictionary<string, object>()
                {
                    {"Enabled", this.Enabled},
                    {"Text", this.Text},
                    {"ResourceID", this.ResourceID},
                    {"Selected", this.Selected},
                    {"PageViewID", this.PageViewID}
                };
        }

        public void Render(HtmlTextWriter writer, string adtlClasses)
        {
            List<string> classes = new List<string>(3);
            classes.Add("htsItem");
            // For example, Render(writer, "htsFirst") on a selected, enabled item gives the class
            // 'htsItem htsFirst htsSelected'.
            classes.Add(adtlClasses);
            if (this.Selected) classes.Add("htsSelected");
            if (!this.Enabled) classes.Add("htsDisabled");

            string text = this.ResourceID.HasValue() ? ResourceManager.GetGlobalResourceString(this.ResourceID) : this.Text;

            // The anchor's href is '#', so a click does not navigate, and the id lets client code
            // find the item by its ClientID.
            string item = String.Format("<li class='{2}' id='{1}'><a class='htsA' href='#'><span>{0}</span></a></li>", text, this.ClientID, classes.ToArray().Join(" "));

            writer.WriteLine(item);
        }

        private void RenderLine(HtmlTextWriter writer)
        {
        }

        private void RenderContainer(HtmlTextWriter writer)
        {
        }
    }
}
