/*
 * Stacks several sub-columns in one grid cell, wrapping each sub-column's rendered text in its own
 * numbered div. An empty result can be swapped for per-field placeholder text and marked with a
 * nodata class, and a non-empty one can get a per-field label prefix. The header text joins the
 * header items with slashes, and the items themselves are kept so each part can sort.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web;
using System.Xml.Serialization;

namespace EvbeDex.HyperControls
{
    public class HGMultiColumnData:HGDataColumn
    {
        public List<HGDataColumn> SubColumns = new List<HGDataColumn>();
        public Dictionary<string, string> NoDataStrings;
        public Dictionary<string, string> PrefixStrings;
        public List<HGMultiHeaderItem> HeaderItems;
        public bool ShowMultipleHeaderItems = true;
        public bool HideOverflow;
        private HGMultiColumnData()
        {
        }
        /// <summary>
        /// subColumns is stored as passed, so later changes to the caller's list show up in
        /// rendering.
        /// </summary>
        public HGMultiColumnData(List<HGDataColumn> subColumns, params HGMultiHeaderItem[] headers)
            : this()
        {
            this.SubColumns = subColumns;
            this.SortingEnabled = true;
            StringBuilder sb = new StringBuilder();
            foreach (HGMultiHeaderItem item in headers)
                sb.Append(item.HeaderText + " / ");
            // For headers "Name" and "City" the builder holds "Name / City / ", and trimming
            // spaces and slashes from both ends gives "Name / City". A header text that ends in a
            // slash loses that slash too.
            this.HeaderText = sb.ToString().Trim(new char[] { ' ', '/' });
            this.HeaderItems = new List<HGMultiHeaderItem>(headers);
        }
        public override string RenderedString(object dataItem, string gridname, int rowNum)
        {
            StringBuilder sb = new StringBuilder();

            int linenum = 0;
            foreach (HGDataColumn col in this.SubColumns)
            {

                bool nodata = false;
                string caption = col.RenderedString(dataItem, gridname, rowNum);

                // A caption counts as empty when it is null, "" or a lone "-". When NoDataStrings
                // is null, the caption is left as is and gets no nodata class.
                if ((caption.IsNullOrEmpty() || caption == "-") && this.NoDataStrings != null) 
                {
                    // A field without an entry gets an empty caption, which is still marked
                    // nodata.
                    caption = this.NoDataStrings.ContainsKey(col.DataField) ? this.NoDataStrings[col.DataField] : "";
                    nodata = true;
                }
                else if (caption.HasValue() && this.PrefixStrings != null && PrefixStrings.ContainsKey(col.DataField) && PrefixStrings[col.DataField].HasValue())
                {
                    // Example: prefix "Phone" and caption "555" give "Phone: 555".
                    caption = PrefixStrings[col.DataField] + ": " + caption;
                }

                // Line numbers start at 1. The second sub-column, with HideOverflow on and a
                // placeholder used, gets class "multiline line2 shrink nodata".
                sb.AppendFormat("<div class=\"multiline line{1}{2}{3}\">{0}</div>",
                    caption,
                    linenum + 1,
                    this.HideOverflow ? " shrink" : "",
                    nodata ? " nodata" : "");

                linenum++;
            }

            return sb.ToString();
        }
        public class HGMultiHeaderItem
        {
            public string HeaderText;
            public string SortAsc;
            public string SortDesc;
            public string SortDefault;
            public bool Sortable = true;
            /// <summary>
            /// A header item built from text alone is not sortable.
            /// </summary>
            public HGMultiHeaderItem(string headerText)
            {
                this.HeaderText = headerText;
                this.Sortable = false;
            }
            /// <summary>
            /// SortDefault falls back to the ascending sort expression.
            /// </summary>
            public HGMultiHeaderItem(string headerText, string sortAsc, string sortDesc)
            {
                this.HeaderText = headerText;
                this.SortAsc = sortAsc;
                this.SortDesc = sortDesc;
                this.SortDefault = sortAsc;
            }
            public HGMultiHeaderItem(string headerText, string sortAsc, string sortDesc, string sortDefault)
            {
                this.HeaderText = headerText;
                this.SortAsc = sortAsc;
                this.SortDesc = sortDesc;
                this.SortDefault = sortDefault;
            }
        }
    }
}
