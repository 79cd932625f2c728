using System;
using System.Collections.Generic;
using System.Text;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// A basic pager
    /// </summary>
    public class HyperPager : WebControl, IPostBackEventHandler
    {
        /// <summary>
        /// Event registered for [PageChanged], raised when the page changes
        /// </summary>
        public event PageChangedEventHandler PageChanged;

        /// <summary>
        /// Delegate for the [PageChanged] event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public delegate void PageChangedEventHandler(object sender, PageChangedEventArgs args);

        /// <summary>
        /// Enumeration containing the Navigate Modes for this pager
        /// </summary>
        public enum NavigateModes : int
        {
            /// <summary>
            /// Post Back
            /// </summary>
            Postback,
            /// <summary>
            /// QueryString
            /// </summary>
            QueryString
        };

        /// <summary>
        /// Contains additional event arguments for the [PageChanged] event
        /// </summary>
        public class PageChangedEventArgs : EventArgs
        {
            /// <summary>
            /// Returns the current page that was selected
            /// </summary>
            public int PageNumber
            {
                get { return _pageNumber; }
            }
            private int _pageNumber = 0;

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="page"></param>
            public PageChangedEventArgs(int page)
            {
                _pageNumber = page;
            }
        }

        /// <summary>
        /// Returns the list of items that will be displayed for the current page.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list">Full data list</param>
        /// <returns></returns>
        public List<T> GetPageInList<T>(List<T> list)
        {
            // If we are before the last page, return the total records from the start, otherwise return the remainder in the last page.
            if (CurrentPageIndex < TotalPages - 1)
            {
                // Pages before the last are always full, so exactly ItemsPerPage items are taken.
                // With 45 items, 20 per page and CurrentPageIndex 1, this returns items 20 to 39.
                return list.GetRange(CurrentPageIndex * ItemsPerPage, ItemsPerPage);
            }

            // The last page takes whatever remains. With 45 items, 20 per page and
            // CurrentPageIndex 2, it starts at 40 and returns 5 items. TotalPages must already
            // match the list size, or GetRange throws.
            return list.GetRange(CurrentPageIndex * ItemsPerPage, list.Count - (CurrentPageIndex * ItemsPerPage));
        }

        /// <summary>
        /// The starting index of the current page.
        /// </summary>
        public int StartIndex
        {
            // This is the zero-based offset of the first item on the current page, for example 2 *
            // 20 = 40.
            get { return CurrentPageIndex * ItemsPerPage; }
        }

        /// <summary>
        /// If true, the pager is rendered to work inside the portal
        /// </summary>
        public bool PortalRenderMode = false;

        /// <summary>
        /// Internal helper class to save control state.  This will be serialized and stored.
        /// If you add serialized properties, you must modify the [ToString] and [Parse] methods.
        /// </summary>
        protected class PagerState
        {
            /// <summary>
            /// Currently selected page
            /// </summary>
            public int CurrentPageIndex = 0;
            /// <summary>
            /// Current mode
            /// </summary>
            public NavigateModes NavigateMode = NavigateModes.Postback;

            /// <summary>
            /// ToString
            /// </summary>
            /// <returns></returns>
            public override string ToString()
            {
                // The fields are written in a fixed order, separated by '|'. Parse reads them back
                // by position, so the two methods must change together, and HyperGridControl must
                // not contain '|'.
                return string.Format("{0}|{1}|{2}|{3}|{4}|{5}",
                    HyperGridControl, TotalPages, CurrentPageIndex,
                    PagesToShowInControl, ItemsPerPage, (int)NavigateMode);
            }

            /// <summary>
            /// Initializes the object from a string
            /// </summary>
            /// <param name="s"></param>
            public void Parse(string s)
            {
                // Only the fields actually present are assigned. A shorter string leaves the later
                // fields at their defaults.
                string[] fields = s.Split('|');
                for (int i = 0; i < fields.Length; i++)
                {
                    switch (i)
                    {
                        case 0: HyperGridControl = fields[i]; break;
                        case 1: TotalPages = int.Parse(fields[i]); break;
                        // Any non-numeric field makes int.Parse throw, and the control state fails
                        // to load.
                        case 2: CurrentPageIndex = int.Parse(fields[i]); break;
                        case 3: PagesToShowInControl = int.Parse(fields[i]); break;
                        case 4: ItemsPerPage = int.Parse(fields[i]); break;
                        case 5:
                            int n = int.Parse(fields[i]);
                            // The mode travels as its integer value. A number outside the enum is
                            // cast without any check.
                            NavigateMode = (NavigateModes)n;
                            break;
                    }
                }
            }
            /// <summary>
            /// These defaults apply whenever control state is absent or shorter than six fields.
            /// </summary>
            public string HyperGridControl = string.Empty;
            public int TotalPages = 1;
            public int PagesToShowInControl = 9;
            public int ItemsPerPage = 20;
        }

        /// <summary>
        /// serializeable data
        /// </summary>
        protected PagerState pagerState = new PagerState();

        /// <summary>
        /// Recover pertinent values from the saved state
        /// </summary>
        /// <param name="savedState"></param>
        protected override void LoadControlState(object savedState)
        {
            // A fresh instance is created first, so any field missing from the saved string falls
            // back to its default rather than keeping a value set earlier in this request.
            pagerState = new PagerState();
            pagerState.Parse(savedState as string);
        }

        protected override object SaveControlState()
        {
            // The state is saved as one delimited string in control state, because view state is
            // turned off in OnInit.
            return pagerState.ToString();
        }

        #region Attributes
        /// <summary>
        /// HyperGridControl
        /// </summary>
        [Category("Behavior")]
        [DefaultValue("")]
        [Bindable(true)]
        public string HyperGridControl
        {
            get { return pagerState.HyperGridControl; }
            set { pagerState.HyperGridControl = value;}
        }

        /// <summary>
        /// Total Pages
        /// </summary>
        [Category("Behavior")]
        [DefaultValue("1")]
        [Bindable(true)]
        public int TotalPages
        {
            get { return pagerState.TotalPages; }
            set { pagerState.TotalPages = value; }
        }

        /// <summary>
        /// Current index
        /// </summary>
        [Category("Behavior")]
        [DefaultValue("0")]
        [Bindable(true)]
        public int CurrentPageIndex
        {
            get { return pagerState.CurrentPageIndex; }
            set { pagerState.CurrentPageIndex = value; }
        }

        /// <summary>
        /// SizeOfGroup
        /// </summary>
        [Category("Behavior")]
        [DefaultValue("9")]
        [Bindable(true)]
        public int PagesToShowInControl
        {
            get { return pagerState.PagesToShowInControl; }
            set { pagerState.PagesToShowInControl = value; }
        }

        /// <summary>
        /// ItemsPerPage
        /// </summary>
        [Category("Behavior")]
        [DefaultValue("9")]
        [Bindable(true)]
        public int ItemsPerPage
        {
            get { return pagerState.ItemsPerPage; }
            set { pagerState.ItemsPerPage = value; }
        }

        /// <summary>
        /// The the mode of the navigation control
        /// </summary>
        [Category("Behavior")]
        [Bindable(true)]
        public NavigateModes NavigateMode
        {
            get { return pagerState.NavigateMode; }
            set { pagerState.NavigateMode = value; }
        }
        #endregion

        /// <summary>
        /// Defines the text rendered under the control to the left, either the word First or a &lt;&lt; (left arrows)
        /// </summary>
        public string TextFirst = "First";
        /// <summary>
        /// Defines the text rendered under the control to the right, either the word Last or a &gt;&gt; (right arrows)
        /// </summary>
        public string TextLast = "Last";
        /// <summary>
        /// Defines the text rendered under the control to the inner left, either the words Previous Group or a &lt;&lt; (left arrows)
        /// </summary>
        public string TextPreviousGroup = "&lt;&lt;";
        /// <summary>
        /// Defines the text rendered under the control to the inner right, either the words Next Group or a &gt;&gt; (right arrows)
        /// </summary>
        public string TextNextGroup = "&gt;&gt;";
        /// <summary>
        /// Defines the text rendered under the control to the outer left, either the word Previous or a &lt; (left arrow)
        /// </summary>
        public string TextPreviousPage = "&lt;";
        /// <summary>
        /// Defines the text rendered under the control to the outer right, either the word Next or a &gt; (right arrow)
        /// </summary>
        public string TextNextPage = "&gt;";
        /// <summary>
        /// The string formatted as it will be displayed in the control
        /// </summary>
        public string TextTotalFormatString = "of {0}";
        /// <summary>
        /// Query string used when NavigateMode.Querystring
        /// </summary>
        public string NavigateQueryFormatString = "{0}";
        /// <summary>
        /// Query string used for the first page when NavigateMode.Querystring
        /// </summary>
        public string NavigateQueryFormatStringFirstPage = "{0}";
        /// <summary>
        /// The specified path relative to the Images folder
        /// </summary>
        public string PagerImageFolder = "";

        #region Protected / private properties and methods

        /// <summary>
        /// Find a control of type T with a given id.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="id"></param>
        /// <returns></returns>
        public T FindControl<T>(string id) where T : Control
        {
            // The search starts from the whole page, not just from this control's naming
            // container.
            return FindControl<T>(this.Page, id);
        }

        /// <summary>
        /// Returns the desired control, recursively
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="startingControl"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static T FindControl<T>(Control startingControl, string id) where T : Control
        {
            // This is a depth-first search that returns the first match. A control of type T is
            // not searched inside; only non-matching controls are recursed into.
            T found = null;

            int controlCount = startingControl.Controls.Count;
            if (controlCount > 0)
            {
                for (int i = 0; i < controlCount; i++)
                {
                    Control ctl = startingControl.Controls[i];
                    if (ctl is T)
                    {
                        found = startingControl.Controls[i] as T;
                        // A ClientID matches either exactly, ignoring case, or by its ending,
                        // which is case-sensitive. A short id can therefore match an unrelated
                        // control whose ClientID happens to end with the same text.
                        if (string.Compare(id, found.ClientID, true) == 0 ||
                            found.ClientID.EndsWith(id))
                        {
                            break;
                        }
                        // This clears a candidate that had the right type but the wrong id, so a
                        // failed last candidate is not returned.
                        found = null;
                    }
                    else
                    {
                        found = FindControl<T>(ctl, id);
                        if (found != null)
                        {
                            break;
                        }
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// Event handler raised when a postback occurs
        /// </summary>
        /// <param name="eventArgument"></param>
        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            // The postback argument has the form "p=<index>" or "p=refresh". Anything else is
            // ignored and no event is raised.
            string[] parts = eventArgument.Split('=');

            if (parts[0] == "p" && parts.Length > 1)
            {
                // "refresh" keeps the current page index but still marks the grid as changed and
                // raises PageChanged. A non-numeric value other than refresh makes int.Parse
                // throw.
                if (parts[1].ToLower() != "refresh")
                    CurrentPageIndex = int.Parse(parts[1]);

                // The grid is located by the id stored in HyperGridControl. If no grid is found,
                // the pager still raises its event.
                HyperGrid oHyperGrid = FindControl<HyperGrid>(HyperGridControl);
                if (oHyperGrid != null)
                    oHyperGrid.SetChanged();

                // Raise the page changed event
                OnPageChanged(new PageChangedEventArgs(CurrentPageIndex));
            }
        }

        /// <summary>
        /// Called when the page changes
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnPageChanged(PageChangedEventArgs e)
        {
            if (PageChanged != null)
                PageChanged(this, e);
        }

        /// <summary>
        /// Init override
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInit(EventArgs e)
        {
            // Registration has to happen during Init for LoadControlState and SaveControlState to
            // be called. The paging state depends on this, because view state is disabled on the
            // next line.
            this.Page.RegisterRequiresControlState(this);

            this.CssClass = "HyperPager";
            this.EnableViewState = false;
            base.OnInit(e);
        }

        /// <summary>
        /// Identifies the group index of the current page
        /// </summary>
        private int GroupIndex
        {
            // This uses integer division. With 9 pages per group, pages 0 to 8 are group 0 and
            // pages 9 to 17 are group 1.
            get { return CurrentPageIndex / PagesToShowInControl; }
        }
        /// <summary>
        /// Number of Groups
        /// </summary>
        private int TotalGroups
        {
            // One group is always added. With 18 pages and 9 per group this gives 3, even though 2
            // groups would hold them all.
            get { return (TotalPages / PagesToShowInControl) + 1; }
        }
        /// <summary>
        /// Is the first group
        /// </summary>
        private bool IsFirstGroup
        {
            get { return GroupIndex == 0; }
        }
        /// <summary>
        /// Is the last group
        /// </summary>
        private bool IsLastGroup
        {
            get { return GroupIndex == TotalGroups - 1; }
        }
        /// <summary>
        /// Previous group 
        /// </summary>
        private int PreviousGroupIndex
        {
            // The result is clamped at 0. A current page of 12 with 9 per group gives 3, and a
            // current page of 5 gives 0.
            get { return CurrentPageIndex < PagesToShowInControl ? 0 : (CurrentPageIndex - PagesToShowInControl); }
        }
        /// <summary>
        /// Previous group index
        /// </summary>
        private int PageIndexPrevGroup
        {
            get
            {
                // This steps back a whole group from the current page, not to the start of the
                // previous group. For example, 12 - 9 = 3.
                int pageIndex = CurrentPageIndex - PagesToShowInControl;
                if (pageIndex < 0)
                    pageIndex = 0;
                return pageIndex;
            }
        }
        /// <summary>
        /// Next group index
        /// </summary>
        private int PageIndexNextGroup
        {
            get
            {
                // This moves forward a whole group and is clamped to the last page. A page of 5
                // with 9 per group and 10 pages gives 9.
                int pageIndex = CurrentPageIndex + PagesToShowInControl;
                if (pageIndex >= TotalPages)
                    pageIndex = TotalPages - 1;
                return pageIndex;
            }
        }
        /// <summary>
        /// Previous page index
        /// </summary>
        private int PageIndexPrevPage
        {
            get
            {
                int pageIndex = CurrentPageIndex - 1;
                // The result never goes below the first page.
                if (pageIndex < 0)
                    pageIndex = 0;
                return pageIndex;
            }
        }
        /// <summary>
        /// Next page index
        /// </summary>
        private int PageIndexNextPage
        {
            get
            {
                int pageIndex = CurrentPageIndex + 1;
                // The result never goes past the last page. With TotalPages of 0 this returns -1.
                if (pageIndex >= TotalPages)
                    pageIndex = TotalPages - 1;
                return pageIndex;
            }
        }
        /// <summary>
        /// Page index at the beginning of the index
        /// </summary>
        private int PageIndexCurrentGroupStart
        {
            // This is the first page of the current group. A current page of 12 with 9 per group
            // gives 9.
            get { return GroupIndex * PagesToShowInControl; }
        }

        /// <summary>
        /// Initializes the pager limits
        /// </summary>
        /// <param name="itemsPerPage"></param>
        /// <param name="totalItems"></param>
        public void SetupPageLimits(int itemsPerPage, int totalItems)
        {
            // itemsPerPage must not be zero, because it is used as the divisor on the next line.
            ItemsPerPage = itemsPerPage;
            // Makes sure to round up if not an even number
            TotalPages = (totalItems + (itemsPerPage - 1)) / itemsPerPage;

            // With no items there are zero pages. The index is reset to 0, not to TotalPages - 1,
            // which would be -1.
            if (TotalPages == 0)
            {
                CurrentPageIndex = 0;
            }
            else
            {
                // The current page is pulled back when the list has shrunk since the last request.
                // For example, index 7 with only 5 pages becomes 4.
                if (CurrentPageIndex >= TotalPages)
                    CurrentPageIndex = TotalPages - 1;
            }
        }

        /// <summary>
        /// Returns the number of pages to draw
        /// </summary>
        /// <returns></returns>
        public List<int> GetPagesToDraw()
        {
            // The window of pages is centered on the current page. With 9 shown and current page
            // 10, it starts at 6 and shows pages 6 to 14.
            int startPage = CurrentPageIndex - (this.PagesToShowInControl / 2);
            if (startPage < 0)
                startPage = 0;

            List<int> pages = new List<int>(this.PagesToShowInControl);
            for (int i = startPage; i < startPage + this.PagesToShowInControl; i++)
            {
                // Window slots past the last page are refilled at the front, so near the end the
                // window still shows PagesToShowInControl pages when enough exist. With 12 pages,
                // current page 10 and 9 shown, the result is pages 3 to 11.
                if (i < TotalPages)
                {
                    pages.Add(i);
                }
                else
                {
                    // If page already has some pages in, then we shift to the previous one.
                    if (pages.Count == 0)
                        break;
                    // If the first page in the list is already 0, there is nothing earlier to add,
                    // so the loop stops with fewer pages than requested.
                    int prevPage = pages[0] - 1;
                    // Too many to show??
                    if (prevPage < 0)
                        break;
                    pages.Insert(0, prevPage);
                }
            }
            return pages;
        }

        /// <summary>
        /// Rendering routine
        /// </summary>
        /// <param name="output"></param>
        protected override void Render(HtmlTextWriter output)
        {
            if (DesignMode == true)
            {
                // At design time a fixed placeholder is drawn instead, and the paging properties
                // are not used.
                output.Write("<div style='padding: 5px 5px 5px 5px; border: dotted 1px Red; background-color: #fff0f0;'>First 1 2 3 Last ({0})</div>", this.ID);
                return;
            }

            // The index is clamped before drawing. With TotalPages of 0 the first check sets it to
            // -1, and the second check then raises it to 0.
            if (CurrentPageIndex > TotalPages - 1)
            {
                CurrentPageIndex = TotalPages - 1;
            }

            if (CurrentPageIndex < 0)
                CurrentPageIndex = 0;

            // The writer's indent is set to 0 while drawing so that the pager markup has no added
            // tabs. It is restored afterwards.
            int savedIndent = output.Indent;
            output.Indent = 0;

            if (PortalRenderMode == true)
            {
                NewPagerRender(output);
            }
            else
            {
                StandardPagerRender(output);
            }

            // These closing tags match the two spans that StandardPagerRender opens; portal mode
            // opens none.
            if (PortalRenderMode == false)
            {
                // End the Wrapper Span
                indent--;
                NewLine(output);
                Indent(output);
                output.Write("</span>");
                indent--;

                // End the Div
                NewLine(output);
                Indent(output);
                output.Write("</span>");
            }

            NewLine(output);
            output.Indent = savedIndent;
            output.WriteLine();
        }

        #region New vertical look and feel for the portal.

        /// <summary>
        /// New, simpler renderer for the portal features.
        /// </summary>
        private void NewPagerRender(HtmlTextWriter output)
        {
            // The portal layout has no total label and no group arrows. When there are no pages,
            // only an empty div is written.
            output.Write("<div class='pager'>");
            // A collection of pages
            List<int> curPages = GetPagesToDraw();
            if (curPages.Count > 0)
            {
                // First page
                WritePortalLink(output, TextFirst, 0, false, CurrentPageIndex == 0);
                // Previous page
                WritePortalLink(output, TextPreviousPage, PageIndexPrevPage, false, CurrentPageIndex == 0);

                output.Write("<ul>");

                foreach (int page in curPages)
                {
                    output.Write("<li>");
                    if (page == CurrentPageIndex)
                    {
                        // Both branches are the same. The current page is written as active with
                        // href "#".
                        WritePortalLink(output, (page + 1).ToString(), page, CurrentPageIndex == page, CurrentPageIndex == page);
                    }
                    else
                    {
                        WritePortalLink(output, (page + 1).ToString(), page, CurrentPageIndex == page, CurrentPageIndex == page);
                    }
                    output.Write("</li>");
                }

                output.Write("</ul>");

                // The Next and Last links become inactive on the last page.
                WritePortalLink(output, TextNextPage, PageIndexNextPage, false, CurrentPageIndex == TotalPages - 1);
                WritePortalLink(output, TextLast, TotalPages - 1, false, CurrentPageIndex == TotalPages - 1);
            }
            output.Write("</div>");
        }

        private void WritePortalLink(HtmlTextWriter output, string val, int page, bool selected, bool inactive)
        {
            // The default link, for portal we don't need javascript in the link
            string link = "#";

            // The class name of whether it is selected or not.
            string css = selected ? " class='active'" : "";

            // We only need to set the link if it is not inactive.
            if (inactive == false)
            {
                switch (NavigateMode)
                {
                    case NavigateModes.Postback:
                        // This postback argument is parsed by RaisePostBackEvent as "p=<index>".
                        link = this.Page.ClientScript.GetPostBackClientHyperlink(this, "p=" + page.ToString());
                        break;
                    case NavigateModes.QueryString:
                        // Unlike WriteLink, this has no special case for page 0, so
                        // NavigateQueryFormatStringFirstPage is not used here.
                        link = string.Format(NavigateQueryFormatString, page);
                        break;
                }
            }
            // val is written without HTML encoding, which lets the Text fields contain entities
            // such as &lt;.
            output.Write("<a{2} href=\"{1}\">{0}</a>", val, link, css);
        }
        #endregion

        /// <summary>
        /// Classic look pager that has the gmail like "group" feature.
        /// </summary>
        /// <param name="output"></param>
        private void StandardPagerRender(HtmlTextWriter output)
        {


            // Start the Div Wrapper for the whole control
            NewLine(output);
            // The outer span carries the ClientID. The class becomes CssClass followed by
            // "Wrapper", which gives "HyperPagerWrapper" after OnInit.
            Indent(output);
            output.Write("<span class=\"{0}Wrapper\" id=\"{1}\">", this.CssClass, this.ClientID);
            indent++;

            // Start the Div
            NewLine(output);
            Indent(output);
            output.Write("<span class=\"{0}\">", this.CssClass);
            indent++;

            // A collection of pages
            List<int> curPages = GetPagesToDraw();


            if (curPages.Count > 0)
            {
                // Only draw the left "arrows" if we aren't in the first group
                if (string.IsNullOrEmpty(PagerImageFolder))
                {
                    WriteLink(output, TextFirst, (CurrentPageIndex != 0), 0, "hpGroup");
                    // The previous-group link is active only when the visible window does not
                    // start at page 0.
                    WriteLink(output, TextPreviousGroup, (curPages[0] != 0), PageIndexPrevGroup, "hpGroup");
                    WriteLink(output, TextPreviousPage, (CurrentPageIndex != 0), PageIndexPrevPage, "hpGroup");
                }
                else
                {
                    // The first arrow
                    if (CurrentPageIndex != 0)
                        WriteLink(output, string.Format("<img src='{0}endArrow_L.gif' align='absmiddle' />", PagerImageFolder), (CurrentPageIndex != 0), 0, "pagerarrow");
                    else
                        WriteLink(output, string.Format("<img src='{0}endArrow_L_disabled.gif' align='absmiddle' />", PagerImageFolder), (CurrentPageIndex != 0), 0, "pagerarrow");


                    // The double arrow
                    if (curPages[0] != 0)
                        WriteLink(output, string.Format("<img src='{0}doubleArrow_L.gif' align='absmiddle' />", PagerImageFolder), (curPages[0] != 0), PageIndexPrevGroup, "pagerarrow");
                    else
                        WriteLink(output, string.Format("<img src='{0}doubleArrow_L_disabled.gif' align='absmiddle' />", PagerImageFolder), (curPages[0] != 0), PageIndexPrevGroup, "pagerarrow");

                    // The single arrow
                    if (CurrentPageIndex != 0)
                        WriteLink(output, string.Format("<img src='{0}singleArrow_L.gif' align='absmiddle' />", PagerImageFolder), (CurrentPageIndex != 0), PageIndexPrevPage, "pagerarrow");
                    else
                        WriteLink(output, string.Format("<img src='{0}singleArrow_L_disabled.gif' align='absmiddle' />", PagerImageFolder), (CurrentPageIndex != 0), PageIndexPrevPage, "pagerarrow");
                }

                foreach (int page in curPages)
                {
                    if (page == CurrentPageIndex)
                    {
                        WriteLink(output, (page + 1).ToString(), (CurrentPageIndex != page), page, "hpPageCurrent");
                    }
                    else                    
                    {
                        WriteLink(output, (page + 1).ToString(), (CurrentPageIndex != page), page, "hpPage");
                    }
                }

                NewLine(output);
                Indent(output);
                // TextTotalFormatString receives TotalPages as {0}, giving text such as "of 12".
                output.Write("<span class=\"{1}\">{0}</span>", string.Format(TextTotalFormatString, TotalPages), "hpPage");

                // Only draw the right "arrows" if we aren't in the last group
                if (string.IsNullOrEmpty(PagerImageFolder))
                {
                    WriteLink(output, TextNextPage, (CurrentPageIndex != TotalPages - 1), PageIndexNextPage, "hpGroup");
                    // The next-group link is active only while the current page is more than half
                    // a window from the end. This matches the point where GetPagesToDraw stops
                    // shifting the window.
                    WriteLink(output, TextNextGroup, (CurrentPageIndex < TotalPages - 1 - (PagesToShowInControl / 2)), PageIndexNextGroup, "hpGroup");
                    WriteLink(output, TextLast, (CurrentPageIndex != TotalPages - 1), TotalPages - 1, "hpGroup");
                }
                else
                {
                    if (CurrentPageIndex != TotalPages - 1)
                        WriteLink(output, string.Format("<img src='{0}singleArrow_R.gif' align='absmiddle' />", PagerImageFolder), (CurrentPageIndex != TotalPages - 1), PageIndexNextPage, "pagerarrow");
                    else
                        WriteLink(output, string.Format("<img src='{0}singleArrow_R_disabled.gif' align='absmiddle' />", PagerImageFolder), (CurrentPageIndex != TotalPages - 1), PageIndexNextPage, "pagerarrow");

                    if (CurrentPageIndex < TotalPages - 1 - (PagesToShowInControl / 2))
                        WriteLink(output, string.Format("<img src='{0}doubleArrow_R.gif' align='absmiddle' />", PagerImageFolder), (CurrentPageIndex < TotalPages - 1 - (PagesToShowInControl / 2)), PageIndexNextGroup, "pagerarrow");
                    else
                        WriteLink(output, string.Format("<img src='{0}doubleArrow_R_disabled.gif' align='absmiddle'  />", PagerImageFolder), (CurrentPageIndex < TotalPages - 1 - (PagesToShowInControl / 2)), PageIndexNextGroup, "pagerarrow");


                    if (CurrentPageIndex != TotalPages - 1)
                        WriteLink(output, string.Format("<img src='{0}endArrow_R.gif' align='absmiddle' />", PagerImageFolder), (CurrentPageIndex != TotalPages - 1), TotalPages - 1, "pagerarrow");
                    else
                        WriteLink(output, string.Format("<img src='{0}endArrow_R_disabled.gif' align='absmiddle' />", PagerImageFolder), (CurrentPageIndex != TotalPages - 1), TotalPages - 1, "pagerarrow");
                }

            }
        }

        /// <summary>
        /// Write out either a link or text
        /// </summary>
        /// <param name="output"></param>
        /// <param name="val"></param>
        /// <param name="shouldBeLink"></param>
        /// <param name="DestIndex"></param>
        /// <param name="spanclass"></param>
        private void WriteLink(HtmlTextWriter output, string val, bool shouldBeLink, int DestIndex, string spanclass)
        {
            NewLine(output);
            Indent(output);

            if (shouldBeLink == true)
            {
                switch (NavigateMode)
                {
                    case NavigateModes.Postback:
                        // GetPostBackClientHyperlink registers the event reference for this
                        // control, so RaisePostBackEvent receives "p=<index>".
                        output.Write("<span class=\"{1}\"><a href=\"{2}\">{0}</a></span>", val, spanclass, this.Page.ClientScript.GetPostBackClientHyperlink(this, "p=" + DestIndex.ToString()));
                        break;
                    case NavigateModes.QueryString:
                        // Page 0 uses its own format so that the first page can have a plain
                        // address without a page parameter.
                        if (DestIndex == 0)
                            output.Write("<span class=\"{1}\"><a href=\"{2}\">{0}</a></span>", val, spanclass, string.Format(NavigateQueryFormatStringFirstPage, DestIndex));
                        else
                            output.Write("<span class=\"{1}\"><a href=\"{2}\">{0}</a></span>", val, spanclass, string.Format(NavigateQueryFormatString, DestIndex));
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // Inactive items are still drawn as text spans, which keeps the layout fixed.
                output.Write("<span class=\"{1}\">{0}</span>", val, spanclass);
            }
        }
        #endregion

        #region Helper methods for our custom indentation
        private int indent
        {
            get { return _indent; }
            set
            {
                // The nesting depth never goes below 0, even when the spans are closed more times
                // than they were opened.
                _indent = value;
                if (_indent < 0)
                    _indent = 0;
            }
        }
        private int _indent = 0;
        private void NewLine(HtmlTextWriter output)
        {
            // This writes only a line break. No tab indentation is added, because Indent writes
            // nothing.
            output.WriteLineNoTabs("");
        }
        private void NewLineDebug(HtmlTextWriter output)
        {
        }
        private void NewLine(StringBuilder output)
        {
            output.Append("\r\n" + ((char)8));
        }
        private void NewLineDebug(StringBuilder output)
        {
        }
        private void Indent(HtmlTextWriter output)
        {
        }
        #endregion
    }
}
