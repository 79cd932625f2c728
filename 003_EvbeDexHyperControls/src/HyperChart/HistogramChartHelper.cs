using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Web.UI.DataVisualization.Charting;

namespace EvbeDex.HyperControls.HyperChart
{
    /// <summary>
    /// Adds a histogram to a chart: a column per interval of the values' range, as high as the
    /// number of values in it.
    /// </summary>
    public class HistogramChartHelper
    {
        /// <summary>
        /// Scales the secondary Y axis to the share of all values, in percent
        /// </summary>
        public bool ShowPercentOnSecondaryYAxis { get; set; }

        /// <summary>
        /// The number of intervals the range of the values is split into
        /// </summary>
        public int SegmentIntervalNumber { get; set; }

        public HistogramChartHelper()
        {
            SegmentIntervalNumber = 10;
        }

        public void CreateHistogram<T>(Chart chart, string seriesName, Color color, IEnumerable<T> dataset, Func<T, double> dataFunc)
        {
            double[] values = dataset.Select(dataFunc).ToArray();
            int sections = Math.Max(1, SegmentIntervalNumber);
            var counts = new int[sections];
            double min = values.Length > 0 ? values.Min() : 0;
            double width = values.Length > 0 && values.Max() > min ? (values.Max() - min) / sections : 1;
            foreach (double value in values)
                counts[Math.Min(sections - 1, (int)((value - min) / width))]++;

            var series = new Series(seriesName) { ChartType = SeriesChartType.Column, Color = color };
            for (int i = 0; i < sections; i++)
                series.Points.AddXY(string.Format("{0:0.##}-{1:0.##}", min + i * width, min + (i + 1) * width), counts[i]);
            chart.Series.Add(series);

            if (ShowPercentOnSecondaryYAxis && values.Length > 0)
            {
                ChartArea area = chart.ChartAreas[0];
                area.AxisY.Minimum = 0;
                area.AxisY.Maximum = counts.Max();
                area.AxisY2.Minimum = 0;
                area.AxisY2.Maximum = 100.0 * counts.Max() / values.Length;
                area.AxisY2.LabelStyle.Format = "{0:n0}%";
            }
        }
    }
}
