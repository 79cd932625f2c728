using System;
using System.Linq;
using System.Security.Cryptography;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using EvbeDex.Common;
using EvbeDex.Common.TimeZone;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// Class to generically handle a column of data for a HyperGrid.  Allows for generic
    /// access to HTML and Javascript rendered code without needing to know the implementation
    /// of the specific column type.
    /// </summary>
    public class HGDataColumn
    {
        /// <summary>
        /// Reference to the parent HyperGrid used to access data if needed to build the column
        /// </summary>
        public HyperGrid HGGrid = null;

        /// <summary>
        /// The width of the column in the grid
        /// </summary>
        [Obsolete("Replace with MinWidth and MaxWidth")]
        public Unit DesiredWidth = new Unit(100, UnitType.Pixel);

        /// <summary>
        /// The minimum width of a column, must be set if the grid is in a HyperSash
        /// </summary>
        public Unit MinWidth = new Unit(100, UnitType.Pixel);

        /// <summary>
        /// The maximum width of a column, used in a HyperSash
        /// </summary>
        public Unit MaxWidth = new Unit(0, UnitType.Pixel);

        /// <summary>
        /// To hide this column in display, but still leave internally accessible
        /// </summary>
        public bool Visible = true;

        /// <summary>
        /// If true, prevents resizing upon the browser width changing
        /// </summary>
        public bool LockedWidth = false;

        /// <summary>
        /// The header text for the column
        /// </summary>
        public string HeaderText = string.Empty;

        /// <summary>
        /// The footer text for the column
        /// </summary>
        public string FooterText = string.Empty;

        /// <summary>
        /// field from the underlying datasource
        /// </summary>
        public string DataField = string.Empty;

        /// <summary>
        /// HTML encode the string output.  Do not set to true for columns containing raw html.
        /// </summary>
        public bool HtmlEncode = false;

        /// <summary>
        /// Format to be used with the string.format method
        /// </summary>
        public string DataFormatString;

        /// <summary>
        /// If true, then a dash is added to the display if there is no text
        /// </summary>
        public bool DashOnEmpty = false;

        /// <summary>
        /// Text for the Dash that will be added if no string exists
        /// </summary>
        public string DashString = "-";

        /// <summary>
        /// Style for the column
        /// </summary>
        public string CssClass = string.Empty;

        /// <summary>
        /// The horizontal alignment of the values in the column
        /// </summary>
        public HorizontalAlign HorizontalAlign;

        /// <summary>
        /// If true, no text wrapping will occur for the text that gets input into the column
        /// </summary>
        public bool NoWrap;

        /// <summary>
        /// If true, sorting is allowed on this column
        /// </summary>
        public bool SortingEnabled;
        /// <summary>
        /// The sort order to use for Ascending Order.
        /// Set automatically via one of the EnableSorting methods
        /// </summary>
        public string SortOrderAsc = string.Empty;
        /// <summary>
        /// The sort order to use for Descending/Reverse Order
        /// Set automatically via one of the EnableSorting methods
        /// </summary>
        public string SortOrderDesc = string.Empty;
        /// <summary>
        /// The sort order to use for the default ordering. If not specified, uses SortOrderAsc
        /// </summary>
        public string SortOrderDefault = string.Empty;

        /// <summary>
        /// If true, long string values that do not contain spaces are broken into 
        /// more manageable chunks of strings preceeded by Word-Break HTML requests.
        /// 
        /// <WBR>
        /// </summary>
        public bool InsertWBRs = false;

        /// <summary>
        /// Creates a default HGDataColumn
        /// </summary>
        public HGDataColumn() 
        { 
        }

        /// <summary>
        /// Creates a HGDataColumn with a Header and Data field
        /// set
        /// </summary>
        /// <param name="DataField">The DataField to use for this column in databinding</param>
        /// <param name="HeaderText">The header text to display on the column in the HyperGrid</param>
        public HGDataColumn(string DataField, string HeaderText)
            : this()
        {
            this.DataField = DataField;
            this.HeaderText = HeaderText;
        }

        /// <summary>
        /// Enables sorting for the column based upon the value of the DataField
        /// </summary>
        /// <returns></returns>
        public HGDataColumn EnableSorting()
        {
            // Uses DataField as the ascending order and "DataField desc" as the descending order.
            // For example, "Name" gives "Name" and "Name desc".
            EnableSorting(DataField, DataField + " desc", DataField);
            return this;
        }

        /// <summary>
        /// Enables sorting of the column with a specified ascending and descending values
        /// </summary>
        /// <returns></returns>
        public HGDataColumn EnableSorting(string asc, string desc)
        {
            EnableSorting(asc, desc, asc);
            return this;
        }

        /// <summary>
        /// Enables sorting of the column with a specified ascending, descending, and default values
        /// </summary>
        /// <returns></returns>
        public HGDataColumn EnableSorting(string asc, string desc, string defaultOnFirstClick)
        {
            SortingEnabled = true;
            SortOrderAsc = asc;
            SortOrderDesc = desc;
            SortOrderDefault = defaultOnFirstClick;

            // Sorting is only disabled when both orders are empty. The fields are still assigned
            // first.
            if (string.IsNullOrEmpty(asc) && string.IsNullOrEmpty(desc))
                SortingEnabled = false;

            return this;
        }

        /// <summary>
        /// Property to set the AutoSort, which sets the sorting to use the property value for ascending, appends a "desc" for descending
        /// </summary>
        public string AutoSort
        {
            set
            {
                // An empty value only turns sorting off. Any previous sort orders are left in
                // place.
                if (string.IsNullOrEmpty(value))
                {
                    SortingEnabled = false;
                }
                else
                {
                    SortingEnabled = true;
                    SortOrderAsc = value;
                    SortOrderDesc = value + " desc";
                    SortOrderDefault = SortOrderAsc;
                }
            }
        }

        /// <summary>
        /// Returns the rendered string of any javascript prefaces that one might need in 
        /// generating a HyperGrid column.  This code is inserted into the row prior to any 
        /// of the columns being generated.
        /// 
        /// Note that this code should not be wrapped in a script tag
        /// </summary>
        /// <param name="gridname"></param>
        /// <returns></returns>
        public virtual string RenderedJavascriptPre(string gridname)
        {
            return "";
        }

        /// <summary>
        /// Returns the rendered string of any javascript postfaces that one might need in 
        /// generating a HyperGrid column.  This code is inserted into the row after 
        /// all of the columns have been processed
        /// 
        /// Note that this code should not be wrapped in a script tag
        /// </summary>
        /// <param name="gridname"></param>
        /// <returns></returns>
        public virtual string RenderedJavascriptPost(string gridname)
        {
            return "";
        }

        /// <summary>
        /// Returns the rendered HTML that one might need in generating a HyperGrid column
        /// </summary>
        /// <param name="gridname"></param>
        /// <returns></returns>
        public virtual string RenderedString(object dataItem, string gridname, int rowNum)
        {
            string rendered = string.Empty;
            
            // With no DataField the cell starts empty, so only DashOnEmpty can give it content.
            if (!string.IsNullOrEmpty(DataField))
                rendered = DataBinder.GetPropertyValue(dataItem, DataField, DataFormatString);

            // The dash is applied before encoding and word-break insertion, so DashString is also
            // encoded and processed.
            if (DashOnEmpty && string.IsNullOrEmpty(rendered))
                rendered = DashString;

            if (HtmlEncode)
                rendered = HttpUtility.HtmlEncode(rendered);
            
            // Runs after encoding so the inserted break tags are not escaped. The value 30 is
            // passed as the chunk length.
            if (InsertWBRs)
                rendered = TextHelper.InsertWBRsIntoHtml(rendered, 30);

            return rendered;
        }

        /// <summary>
        /// Returns the rendered Javascript that one might need in generating a HyperGrid column
        /// </summary>
        /// <param name="gridname"></param>
        /// <returns></returns>
        public virtual string RenderedJavascript(object dataItem, string gridname, int rowNum)
        {
            return "";
        }

        /// <summary>
        /// Expands a leading "~/" against the application path. For example, with app path "app",
        /// "~/x.aspx" becomes "/app/x.aspx" and "~/" becomes "/app/".
        /// </summary>
        protected string CleanUrl(string NavigateUrl)
        {
            NavigateUrl = NavigateUrl ?? string.Empty;

            // Outside a request, or when the path does not start with "~/", the URL is returned
            // unchanged, with null turned into an empty string.
            if (NavigateUrl.StartsWith("~/") && HttpContext.Current != null)
            {
                try
                {
                    string appPath = HttpContext.Current.Request.ApplicationPath;
                    if (!appPath.StartsWith("/"))
                        appPath = "/" + appPath;
                    if (!appPath.EndsWith("/"))
                        appPath += "/";

                    if (NavigateUrl.Length == 2)
                        NavigateUrl = appPath;
                    else
                        NavigateUrl = appPath + NavigateUrl.Substring(2);
                }
                catch { /* bad things */ }
            }

            return NavigateUrl;
        }
    }
}
