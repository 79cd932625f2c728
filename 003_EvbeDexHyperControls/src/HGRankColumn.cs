using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// Create one of these to display the HyperGrid's current column's row number (rank).
    /// </summary>
    public class HGRankColumn : HGDataColumn
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public HGRankColumn()
        {
            HorizontalAlign = HorizontalAlign.Center;
        }
        /// <summary>
        /// RenderedString
        /// </summary>
        /// <param name="dataItem"></param>
        /// <param name="gridname"></param>
        /// <param name="rowNum"></param>
        /// <returns></returns>
        public override string RenderedString(object dataItem, string gridname, int rowNum)
        {
            // rowNum is shown as given, with thousands separators for the current culture, for
            // example 1,234.
            return string.Format("{0:N0}", rowNum);
        }
    }
}
