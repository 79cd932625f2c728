/*
 * Renders a grid column that stacks several fields of one row, each in its own div, under a
 * combined header. The public constructor and AddMultiHeaderItem keep three things in step: the
 * comma-separated DataFields, the slash-joined HeaderText and the HeaderItems list, with one
 * header per field. At render time each field value may be replaced by a no-data string or given a
 * prefix, then encoded, and its div gets a line class from its position. With no fields, rendering
 * falls back to the base column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using EvbeDex.Common;

namespace EvbeDex.HyperControls
{
    public class HGMultiLineData : HGMultipleDataColumn
    {
        public Dictionary<string, string> NoDataStrings = null;
        public Dictionary<string, string> PrefixStrings = null;
        public List<HGMultiHeaderItem> HeaderItems;
        private HGMultiLineData() : base()
        {
        }

        public bool ShowMultipleHeaderItems = true;
        public bool HideOverflow = false;

        public HGMultiLineData(string DataField, HGMultiHeaderItem[] headers) : this()
        {
            SortingEnabled = true;
            DataFields = DataField;
            StringBuilder sb = new StringBuilder();
            foreach (HGMultiHeaderItem h in headers)
            {
                sb.Append(h.HeaderText + " / ");
            }
            // Example: headers "Name" and "Email" build "Name / Email / ", which is trimmed to
            // "Name / Email". The trim also strips any spaces or slashes at the outer ends of the
            // first and last header texts.
            HeaderText = sb.ToString().Trim(new char[] { ' ', '/' });
            HeaderItems = new List<HGMultiHeaderItem>(headers);
        }

        public void AddMultiHeaderItem(string dataField, HGMultiHeaderItem header)
        {
            DataFields = DataFields + "," + dataField;
            HeaderText = HeaderText + " / " + header.HeaderText;
            HeaderItems.Add(header);
        }

        public override string RenderedString(object dataItem, string gridname, int rowNum)
        {
            if (!string.IsNullOrEmpty(DataFields))
            {
                StringBuilder sb = new StringBuilder();
                int i = 0;

                foreach (string f in _dataFieldArray)
                {
                    bool isNoData = false;
                    // A null property value is treated as an empty string, so it takes the no-data
                    // path below.
                    string val = (DataBinder.GetPropertyValue(dataItem, f) ?? string.Empty).ToString();
                    if (val.IsNullOrEmpty() && (NoDataStrings != null))
                    {
                        // An empty value is marked nodata even when the dictionary has no entry
                        // for the field; in that case the div stays empty but still gets the
                        // nodata class.
                        val = NoDataStrings.ContainsKey(f) ? NoDataStrings[f] : "";
                        isNoData = true;
                    }
                    else if(val.HasValue() && (PrefixStrings != null) && PrefixStrings.ContainsKey(f) && PrefixStrings[f].HasValue())
                    {
                        val = PrefixStrings[f] + ": " + val;
                    }
                    // Encoding runs after the substitution and the prefix, so those strings are
                    // encoded along with the value.
                    if (HtmlEncode)
                    {
                        val = HttpUtility.HtmlEncode(val);
                    }
                    if (InsertWBRs)
                    {
                        val = TextHelper.InsertWBRsIntoHtml(val, 4);
                    }
                    // Example: fields A and B, where B is empty and has a no-data string, give
                    // divs with classes "multiline line1" and "multiline line2 nodata";
                    // HideOverflow adds shrink to both.
                    sb.AppendFormat("<div class=\"multiline line{1}{2}{3}\">{0}</div>", val, i + 1, HideOverflow ? " shrink" : "", isNoData ? " nodata" : "");
                    i++;
                }

                return sb.ToString();
            }
            else
            {
                return base.RenderedString(dataItem, gridname, rowNum);
            }
        }

        public class HGMultiHeaderItem
        {
            public string HeaderText;
            public string SortAsc;
            public string SortDesc;
            public string SortDefault;
            public bool Sortable = true;

            public HGMultiHeaderItem(string headerText)
            {
                HeaderText = headerText;
                Sortable = false;
            }

            public HGMultiHeaderItem(string headerText, string sortAsc, string sortDesc)
            {
                HeaderText = headerText;
                SortAsc = sortAsc;
                SortDesc = sortDesc;
                SortDefault = sortAsc;
            }

            public HGMultiHeaderItem(string headerText, string sortAsc, string sortDesc, string sortDefault)
            {
                HeaderText = headerText;
                SortAsc = sortAsc;
                SortDesc = sortDesc;
                SortDefault = sortDefault;
            }
        }
    }
}
