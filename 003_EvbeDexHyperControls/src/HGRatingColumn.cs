/*
 * Draws a numeric field as a row of star images: full stars, at most one half star, then empty
 * stars up to the maximum. The value is first rounded down to the nearest half. A value above the
 * maximum shows only full stars. An optional boolean field can suppress the output altogether.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web;
using System.Xml.Serialization;
namespace EvbeDex.HyperControls
{
    public class HGRatingColumn:HGDataColumn
    {
        private double maxRating;
        private string emptyStarImageSrc, halfStarImageSrc, fullStarImageSrc;
        /// <summary>
        /// Names a boolean field on the data item. When it is set and the field is false for a row,
        /// no stars are drawn.
        /// </summary>
        public string ShouldRenderField { get; set; }
        public HGRatingColumn(double maxRating)
        {
            this.maxRating = maxRating;
        }

        public string EmptyStarImageSrc
        {
            get { return emptyStarImageSrc; }
            set { emptyStarImageSrc = value; }
        }
        public string HalfStarImageSrc
        {
            get { return halfStarImageSrc; }
            set { halfStarImageSrc = value; }
        }
        public string FullStarImageSrc
        {
            get { return fullStarImageSrc; }
            set { fullStarImageSrc = value; }
        }
        public double MaxRating
        {
            get { return maxRating; }
            set { maxRating = value; }
        }
        public HGRatingColumn(string DataField, string HeaderText, double maxRating)
            : base(DataField, HeaderText)
        {
            this.maxRating = maxRating;
            this.HorizontalAlign = HorizontalAlign.Center;
        }

        public override string RenderedString(object dataItem, string gridname, int rowNum)
        {
            double rating = System.Convert.ToDouble(DataBinder.GetPropertyValue(dataItem, this.DataField, this.DataFormatString));
            bool shouldRender;
            if (ShouldRenderField.HasValue())
            {
                shouldRender = System.Convert.ToBoolean(DataBinder.GetPropertyValue(dataItem, this.ShouldRenderField));
            }
            else
            {
                shouldRender = true;
            }


            if (shouldRender == false)
            {
                // A suppressed row gives an empty string, or DashString when DashOnEmpty is on.
                if (this.DashOnEmpty == false)
                {
                    return "";
                }
                else
                {
                    return DashString;
                }
            }
            // Example with max 5 and value 3.7: 3.7 * 2 = 7.4 floors to 7, which halves to 3.5.
            // That gives three full stars, one half star and 5 - 3 - 1 = 1 empty star.
            rating = Math.Floor(rating * 2) / 2;
            int numFull = (int)Math.Floor(rating);
            bool bHalf = rating % 1 != 0;
            // The maximum is truncated to an int here, so a maximum of 4.5 counts as 4 slots.
            int numEmpty = (int)this.maxRating - numFull - (bHalf?1:0);
            StringBuilder sb = new StringBuilder();
            // Ratings above the maximum, a half step above included, are clamped to all full
            // stars with no half or empty ones.
            if (rating > this.maxRating)
            {
                numFull = (int)Math.Floor(this.maxRating);
                bHalf = false;
                numEmpty = 0;
            }
            for (int i = 0; i < numFull; i++)
            {
                sb.AppendFormat("<img src='{0}' />", this.fullStarImageSrc);
            }
            if (bHalf)
            {
                sb.AppendFormat("<img src='{0}' />", this.halfStarImageSrc);
            }
            for (int i = 0; i < numEmpty; i++)
            {
                sb.AppendFormat("<img src='{0}' />", this.emptyStarImageSrc);
            }
            return sb.ToString();
        }
    }
}
