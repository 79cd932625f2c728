/*
 * A server control that renders tabs as an unordered list and starts a client-side tab strip
 * plugin with serialized options. The selected tab is kept in a hidden field. On the first request
 * it comes from SelectedIndex, and after a postback from the stored tab client ID. A multi-page
 * control, found on the page by ID, gets its matching page view marked visible during PreRender.
 * Its client ID and the tab-to-page-view map also go into the options.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.Script.Serialization;

namespace EvbeDex.HyperControls
{
    [ParseChildren(true)]
    [PersistChildren(false)]
    [ToolboxData("<{0}:HyperTabStrip runat=server></{0}:HyperTabStrip>")]
    [ToolboxBitmap(typeof(System.Web.UI.WebControls.Image))]
    public class HyperTabStrip : Control, IPostBackEventHandler, INamingContainer
    {
        #region declarations
        HyperTabItemCollection tabs;
        int selectedIndex = 0;
        System.Web.UI.WebControls.HiddenField SelectedTab;
        #endregion declarations

        #region properties

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public HyperTabItemCollection Tabs { get { return this.tabs; } }
        public string CssClass { get; set; }
        /// <summary>
        /// Setting the index clears the stored tab ID, so on the next render the index wins over
        /// whatever a postback sent.
        /// </summary>
        public int SelectedIndex { get { return selectedIndex; } set { selectedIndex = value; SelectedTab.Value = String.Empty; } }
        public string SelectedTabID { get { return SelectedTab.Value; }  }
        public HyperTabStripOptions Options { get; set; }
        public string MultiPageID { get; set; }
        HyperMultiPage _multiPage;
        public HyperMultiPage MultiPage
        {
            get
            {
                // The page is searched depth first for a HyperMultiPage whose ID equals
                // MultiPageID. A null result is not cached, so each read searches again until one
                // is found.
                if (_multiPage == null)
                    _multiPage = FindMultiPage(this.Page.Controls);
                return _multiPage;
            }
            set
            {
                _multiPage = value;
                this.MultiPageID = value.ID;
            }
        }

        #endregion properties

        #region initialization
        protected override void OnInit(EventArgs e)
        {
            Page.RegisterRequiresControlState(this);
            HyperController.RegisterCSSFile(this.Page, "HyperTabStrip");
            base.OnInit(e);
        }
        public HyperTabStrip()
        {
            // The hidden field is added as a child so its value posts back with the form. Inside
            // this naming container, its client ID is prefixed with the strip's own.
            this.SelectedTab = new System.Web.UI.WebControls.HiddenField() { ID = "SelectedTab" };
            this.Controls.Add(this.SelectedTab);
            this.tabs = new HyperTabItemCollection(this);
            this.Options = new HyperTabStripOptions();
            this.CssClass = "htsTabBar";
        }
        #endregion initialization

        /// <summary>
        /// The multi-page client ID and both maps are filled into Options right before serializing,
        /// so they reflect the tabs at render time.
        /// </summary>
        string OptionsString
        {
            get
            {
                if (this.MultiPage != null)
                    this.Options.MultiPageClientID = MultiPage.ClientID;
                
                tabs.BuildFunctionMap(this.Options.FunctionMap);
                tabs.BuildPageViewMap(this.Options.PageViewMap);
                JavaScriptSerializer js = new JavaScriptSerializer();
                return js.Serialize(this.Options);
            }
        }
        private HyperMultiPage FindMultiPage(ControlCollection cc)
        {
            foreach (Control c in cc)
            {
                if (c is HyperMultiPage && c.ID == this.MultiPageID)
                    return c as HyperMultiPage;
                
                HyperMultiPage x = FindMultiPage(c.Controls);
                if (x != null)
                    return x;
            }
            return null;
        }
        public static HyperTabStrip FindTabStripFromPageView(ControlCollection cc, HyperPageView hpv)
        {
            
            // Tab strips that are found are not searched inside; the search only descends into
            // controls that are not tab strips.
            foreach (Control c in cc)
            {
                if (c is HyperTabStrip)
                {
                    HyperTabStrip ts = c as HyperTabStrip;
                    foreach(HyperTabItem hti in ts.Tabs)
                    {
                        if(hti.PageViewID == hpv.ID)
                            return ts;
                    }
                    continue;
                }
                HyperTabStrip x = FindTabStripFromPageView(c.Controls, hpv);
                if (x != null)
                    return x;
            }
            return null;
        }

        void SelectProperPage()
        {
            if (MultiPage == null)
                return;
            foreach (Control c in this.MultiPage.Controls)
            {
                // This applies only when no tab ID is stored, that is, on first load or after
                // SelectedIndex was set. The short-circuit keeps Tabs[SelectedIndex] from being
                // read otherwise.
                if (SelectedTab.Value.HasValue() == false && c.ID == Tabs[SelectedIndex].PageViewID)
                {
                    MultiPage.VisiblePage.Value = c.ClientID;
                    (c as HyperPageView).Selected = true;
                    break;
                }
            }
        }
        protected override void OnPreRender(EventArgs e)
        {
            SelectProperPage();
            base.OnPreRender(e);
        }
        protected override void Render(HtmlTextWriter writer)
        {
            // Called for its effect of making the page emit its postback script; the returned
            // reference is discarded.
            this.Page.ClientScript.GetPostBackEventReference(this, "");
            ClientScriptProxy.Current.RegisterStartupScript(
                        this,
                        this.GetType(),
                        this.ClientID,
                        String.Format("$(function() {{ $('#{0}').hyperTabStrip({1}); }});\r\n", this.ClientID, this.OptionsString, this.SelectedIndex),
                        true);
            
            writer.WriteLine("\r\n<!-- HyperTabStrip -->");
            writer.WriteLine("<ul id='{0}' class='htsTabStrip {1}'>",this.ClientID,CssClass);
            writer.Indent++;
            for (int i = 0; i < tabs.Count; i++)
            {
                // Example: after a postback where the hidden field holds a tab's client ID, that
                // tab is selected regardless of SelectedIndex. With an empty field, the tab at
                // SelectedIndex is selected.
                if (this.Page.IsPostBack && SelectedTab.Value.HasValue())
                    tabs[i].Selected = SelectedTab.Value == tabs[i].ClientID;
                else
                    tabs[i].Selected = i == SelectedIndex;

                // The chosen tab's client ID is written back so that the hidden field, rendered
                // after the list, carries the selection into the next postback.
                if (tabs[i].Selected)
                    SelectedTab.Value = tabs[i].ClientID;
            }
            tabs.Render(writer);
            writer.Indent--;
            writer.WriteLine("</ul>");
            SelectedTab.RenderControl(writer);
        }
        public HyperTabItem FindMenuItemFromName(string menuName)
        {
            return this.Tabs.FindTabByName(menuName);
        }
        public event MenuClickedEventHandler Clicked;
        protected virtual void OnClicked(MenuClickedEventArgs e)
        {
            if (Clicked != null)
            {
                Clicked(this, e);
            }
        }
        public void RaisePostBackEvent(string eventArgument)
        {
            FindMenuItemFromName(eventArgument);
        }

        public int GetIndexFromPageView(HyperPageView hpv)
        {
            for (int i = 0; i < this.Tabs.Count; i++)
            {
                if (this.Tabs[i].PageViewID == hpv.ID)
                    return i;
            }
            // Returns 0, the first tab, when no tab points at the page view.
            return 0;
        }


    }
}
