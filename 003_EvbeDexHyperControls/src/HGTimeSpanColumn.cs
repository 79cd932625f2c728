using EvbeDex.Common;
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// HyperGrid Column Type TimeSpan
    /// </summary>
    public class HGTimeSpanColumn : HGDataColumn
    {
        public enum Resolutions
        {
            Minutes,
            Seconds
        }
        /// <summary>
        /// A zero time span shows the dash.
        /// </summary>
        public bool DashOnZero = true;
        public Resolutions Resolution = Resolutions.Seconds;

        /// <summary>
        /// Initializes a new column.
        /// </summary>
        /// <param name="DataField">database FieldName</param>
        /// <param name="HeaderText">text to use as the column header</param>
        /// <param name="ResolutionIn">resolution to display, either minutes or seconds</param>
        public HGTimeSpanColumn(string DataField, string HeaderText, Resolutions ResolutionIn)
        {
            HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign.Center;
            DashOnZero = true;
            DashOnEmpty = true;
            this.DataField = DataField;
            this.HeaderText = HeaderText;
            Resolution = ResolutionIn;
        }

        /// <summary>
        /// Returns a string that should be output to the HTML string for this column.
        /// </summary>
        /// <param name="dataItem">Parent data item object</param>
        /// <param name="gridname">Name of the parent grid</param>
        /// <param name="rowNum">Number of the current row</param>
        /// <returns>The String</returns>
        public override string RenderedString(object dataItem, string gridname, int rowNum)
        {
            // This reads a property of the data item, not a data row column.
            object value = DataBinder.GetPropertyValue(dataItem, DataField);

            if (value == null)
            {
                return (DashOnEmpty ? DashString : "");
            }

            // A value that is not null and not a TimeSpan throws here when the cast fails.
            TimeSpan ts = (TimeSpan)value;
            if (DashOnZero && ts == TimeSpan.Zero)
            {
                return DashString;
            }

            switch (Resolution)
            {
                case Resolutions.Minutes:
                    return new TimeSpanMinutesOnly(ts).ToString();

                case Resolutions.Seconds:
                // Any unknown Resolution value is shown with seconds.
                default:
                    return new TimeSpanSecondsOnly(ts).ToString();
            }
        }
    }
}
