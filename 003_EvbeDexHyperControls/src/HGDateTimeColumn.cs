/*
 * Renders a date column cell from a DateTime data field, shifting it by a time zone or a fixed
 * minute offset and showing the dash for null, minimum or maximum values. A message mode instead
 * converts from UTC and formats relative to UsersNow through DateStr.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using EvbeDex.Common;
using EvbeDex.Common.TimeZone;

namespace EvbeDex.HyperControls
{
    public class HGDateTimeColumn : HGDataColumn
    {
        /// <summary>
        /// Used only when TimeZone is null; for example -300 turns 14:00 into 09:00.
        /// </summary>
        public int MinutesToAdjustTimeFromUTC = 0;
        public EvbeDex.Common.TimeZone.TimeZoneInfo TimeZone = null;
        public bool UseMessageDateTimeFormatting = false;
        public bool DashOnZero = true;

        /// <summary>
        /// Set when the column is built; DateStr compares against its date part only.
        /// </summary>
        public DateTime UsersNow = DateTime.UtcNow;

        public HGDateTimeColumn()
        {
            DataFormatString = "{0:d}";
            HorizontalAlign = HorizontalAlign.Center;
            DashOnZero = true;
            DashOnEmpty = true;
            NoWrap = true;
        }

        public HGDateTimeColumn(string DataField, string HeaderText) : this()
        {
            this.DataField = DataField;
            this.HeaderText = HeaderText;
        }

        public HGDateTimeColumn(string DataField, string HeaderText, bool useServerTimeZone) : this()
        {
            this.DataField = DataField;
            this.HeaderText = HeaderText;
            if (useServerTimeZone)
                TimeZone = TimeZoneImporter.GetCurrentTimeZone();
        }

        /// <summary>
        /// With UsersNow on day 10, a value on day 10 shows only its time, one on day 4 shows
        /// weekday plus time, and one on day 3 the short date; later days also take the weekday
        /// form, since only the lower bound is checked.
        /// </summary>
        public string DateStr(DateTime datetime)
        {
            if (datetime.Date == UsersNow.Date)
                return datetime.ToString("t");

            if (UsersNow.AddDays(-6).Date <= datetime.Date)
                return datetime.ToString("ddd") + ", " + datetime.ToString("t");

            return datetime.ToString("d");
        }

        public override string RenderedString(object dataItem, string gridname, int rowNum)
        {
            object dataObj = DataBinder.GetPropertyValue(dataItem, DataField);

            // The cast throws if the field holds something other than a DateTime or null.
            DateTime? date = (DateTime?)dataObj;

            if (dataObj == null && DashOnZero)
            {
                return DashString;
            }

            if (UseMessageDateTimeFormatting)
            {
                // Requires TimeZone to be set and the value to be non-null. A value of unspecified
                // kind, as read from a database, is taken as UTC; only a local one is converted.
                return DateStr(TimeZone.ConvertFromUtc(date.Value.Kind == DateTimeKind.Local ? date.Value.ToUniversalTime() : date.Value));
            }

            // Minimum and maximum values skip the shift, so the later dash check still recognises
            // them.
            if (date.HasValue && date.Value != DateTime.MinValue && date.Value != DateTime.MaxValue)
            {
                if (MinutesToAdjustTimeFromUTC != 0 || TimeZone != null)
                {
                    if (TimeZone != null)
                        date = TimeZone.ConvertFromUtc(date.Value);
                    else
                        date = date.Value.AddMinutes(MinutesToAdjustTimeFromUTC);
                }
            }

            // A null date formats to an empty string, which stays when DashOnZero is false.
            string formattedTime = string.Format(DataFormatString, date);

            if (DashOnZero)
            {
                bool isMin = !date.HasValue || date.Value == DateTime.MinValue || date.Value == DateTime.MaxValue;
                if (isMin)
                {
                    formattedTime = DashString;
                }
            }

            return formattedTime;
        }
    }
}
