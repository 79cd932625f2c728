/*
 * Renders a column cell as the bound field's text, formatted, optionally HTML-encoded and broken
 * with word-break tags.
 */
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using EvbeDex.Common;
using EvbeDex.Common.TimeZone;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// Renders an email text/address from the value of a specified DataField
    /// </summary>
    public class HGEmailColumn : HGDataColumn
    {
        /// <summary>
        /// Left alignment is the only default this column changes.
        /// </summary>
        public HGEmailColumn() 
        {
            HorizontalAlign = HorizontalAlign.Left;
        }

        public HGEmailColumn(string DataField, string HeaderText) : this()
        {
            this.DataField = DataField;
            this.HeaderText = HeaderText;
        }

        public override string RenderedString(object dataItem, string gridname, int rowNum)
        {
            string rendered = string.Empty;

            // With no DataField the text stays empty, which gives the dash when DashOnEmpty is
            // set.
            if (!string.IsNullOrEmpty(DataField))
                rendered = DataBinder.GetPropertyValue(dataItem, DataField, DataFormatString);

            // Unlike the base column, the dash is returned at once, so it is never encoded or
            // given word breaks.
            if (DashOnEmpty && string.IsNullOrEmpty(rendered))
                return DashString;

            if (HtmlEncode)
                rendered = HttpUtility.HtmlEncode(rendered);

            if (InsertWBRs)
                rendered = TextHelper.InsertWBRsIntoHtml(rendered, 30);

            return rendered;
        }

        
    }
}
