/*
 * Renders a data field as a disabled checkbox in a grid cell. The box is checked when the value is
 * true, and unchecked when it is false, null, DBNull or an empty string. Strings are parsed as
 * booleans first, and any other value is written as it is. Each result passes through
 * DataFormatString, which wraps the markup.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web;
using System.Xml.Serialization;

namespace EvbeDex.HyperControls
{
    public class HGBooleanColumn : HGDataColumn
    {
        #region construction
        /// <summary>
        /// Centers the checkbox and turns DashOnEmpty off. The other two constructors chain here
        /// and then overwrite DataFormatString.
        /// </summary>
        public HGBooleanColumn()
            : base()
        {
            this.HorizontalAlign = HorizontalAlign.Center;
            this.DashOnEmpty = false;
            this.DataFormatString = "{0}";
        }
        public HGBooleanColumn(string DataField, string HeaderText)
            : this()
        {
            this.DataField = DataField;
            this.HeaderText = HeaderText;
            this.DataFormatString = "{0}";
            
        }
        public HGBooleanColumn(string DataField, string HeaderText, string DataFormatString)
            : this()
        {
            this.DataField = DataField;
            this.HeaderText = HeaderText;
            this.DataFormatString = DataFormatString;
            
        }
        #endregion construction

        public override string RenderedString(object dataItem, string gridname, int rowNum)
        {
            object o = DataBinder.GetPropertyValue(dataItem, this.DataField);

            if (o is bool)
            {
                if ((bool)o)
                    return String.Format(this.DataFormatString, "<input type='checkbox' checked='checked' disabled='true' />");
                else
                    return String.Format(this.DataFormatString, "<input type='checkbox' disabled='true' />");
            }
            else if (o == null || o is DBNull || "".Equals(o))
            {
                return String.Format(this.DataFormatString, "<input type='checkbox' disabled='true' />");
            }
            else
            {
                bool bTemp = false;
                // Boolean.TryParse accepts "true" or "false" in any case, so "TRUE" gives a
                // checked box, while "yes" or "1" falls through and is printed as text.
                if ((o is string) && Boolean.TryParse((string)o, out bTemp))
                {
                    if (bTemp)
                        return String.Format(this.DataFormatString, "<input type='checkbox' checked='checked' disabled='true' />");
                    else
                        return String.Format(this.DataFormatString, "<input type='checkbox' disabled='true' />");

                }
                else
                {
                    // Non-boolean values such as an int 1 reach here and render as plain "1". The
                    // format string may only use placeholder {0}, or String.Format throws.
                    return String.Format(this.DataFormatString, o);
                }
            }
        }
    }
}
