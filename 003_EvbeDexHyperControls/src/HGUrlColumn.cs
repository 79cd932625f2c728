/*
 * Supplies a per-row link URL to the grid's client script instead of a visible cell. The
 * pre-script declares an array named from the grid and this column's UrlName. Each row's script
 * stores its URL at the row index, and the post-script hands the filled array to the grid's
 * AddUrlColumn, so the three must be emitted in that order. URLs are built by putting one or more
 * comma-separated fields into NavigateUrlFormatString.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web;
using System.Xml.Serialization;
using EvbeDex.Common.XSS;

namespace EvbeDex.HyperControls
{
    public class HGUrlColumn : HGDataColumn
    {
        public string NavigateUrlField = string.Empty;
        public string NavigateUrlFormatString = "{0}";
        public bool UrlEncode = false;
        public string UrlName = "Urls";
        public int UrlColumnNum = -1;

        /// <summary>
        /// A counter shared by all instances gives each new column a distinct UrlName such as
        /// "Url0" or "Url1", so several URL columns in one grid use separate script arrays.
        /// </summary>
        private static Int64 index = 0;

        public HGUrlColumn()
        {
            UrlName = "Url" + index.ToString();
            System.Threading.Interlocked.Increment(ref index); 
            // The column is hidden because its cell is empty; the URL reaches the page only
            // through script.
            Visible = false;
        }
        public HGUrlColumn(string navigateField)
            : this()
        {
            this.NavigateUrlField = navigateField;
        }
        public HGUrlColumn(string navigateField, string navigateFormatString)
            : this(navigateField)
        {
            this.NavigateUrlFormatString = navigateFormatString;            
        }


        public override string RenderedString(object dataItem, string gridname, int rowNum)
        {
            return "";
        }
        public string GetUrl(object dataItem)
        {
            // Field names are split on commas without trimming. For example, "Id,Tab" with format
            // "item.aspx?id={0}&tab={1}" fills both placeholders in order.
            string[] cols = NavigateUrlField.Split(',');

            List<object> urlVal = new List<object>();

            foreach (string col in cols)
            {
                if (UrlEncode)
                {
                    urlVal.Add(HttpUtility.UrlEncode(DataBinder.GetPropertyValue(dataItem, col).ToString()));
                }
                else
                {
                    urlVal.Add(DataBinder.GetPropertyValue(dataItem, col));
                }
            }

            // Unlike the row script, the URL returned here is not passed through CleanUrl or
            // script sanitizing.
            return String.Format(NavigateUrlFormatString, urlVal.ToArray());
        }
        public override string RenderedJavascriptPre(string gridname)
        {
            return String.Format("var {0}_{1} = new Array();", gridname, UrlName);
        }
        public override string RenderedJavascript(object dataItem, string gridname, int rowNum)
        {
            string[] cols = NavigateUrlField.Split(',');

            List<object> urlVal = new List<object>();

            foreach (string col in cols)
            {
                if (UrlEncode)
                {
                    urlVal.Add(HttpUtility.UrlEncode(DataBinder.GetPropertyValue(dataItem, col).ToString()));
                }
                else
                {
                    urlVal.Add(DataBinder.GetPropertyValue(dataItem, col));
                }
            }

            string url = String.Format(NavigateUrlFormatString, urlVal.ToArray());
            // For grid "g", UrlName "Url0" and row 3, this emits g_Url0[3] = '...';.
            return String.Format("{0}_{1}[{2}] = '{3}';", gridname, UrlName, rowNum, XSSHelper.SanitizeForScript(CleanUrl(url)));
        }
        public override string RenderedJavascriptPost(string gridname)
        {
            return String.Format("{0}.AddUrlColumn('{1}',{0}_{1});", gridname, UrlName);
        }
    }
}
