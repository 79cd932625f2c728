/*
 * Tests HyperChartControl through a subclass that exposes its inner chart and chart area, so the
 * tests can check the series, points and axes it builds. They cover two line series sharing the
 * primary and secondary Y axes, a histogram, rendering to a PNG, per-point colours, the start of
 * the Y axis, the row limit, and the truncation and "Other" handling of pie labels.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Web.UI.DataVisualization.Charting;
using EvbeDex.HyperControls.HyperChart;
using Xunit;

namespace EvbeDex.HyperControls.Tests
{
    public class ChartTests
    {
        /// <summary>
        /// The chart with its inner chart control in view.
        /// </summary>
        private class ChartUnderTest : HyperChartControl
        {
            public Chart Chart { get { return chartControl; } }
            public ChartArea Area { get { return chartArea; } }
        }

        private static readonly string[] Months = { "January", "February", "March" };

        [Fact]
        public void SeriesHistogramAndImage()
        {
            using (var chart = new ChartUnderTest())
            {
                var visits = chart.AddSeries(SeriesChartType.Line, "Visits", "count", Months, m => m, m => m.Length);
                var revenue = chart.AddSeries(SeriesChartType.Line, "Revenue", "EUR", Months, m => m, m => m.Length * 100.0);
                Assert.Equal(AxisType.Primary, visits.YAxisType);
                Assert.Equal(AxisType.Secondary, revenue.YAxisType);
                Assert.NotEqual(visits.Color, revenue.Color);
                // Each line point's value is the length of its month name: January 7, February 8,
                // March 5.
                Assert.Equal(new[] { 7.0, 8.0, 5.0 }, visits.Points.Select(p => p.YValues[0]).ToArray());
                Assert.Equal(Months, revenue.Points.Select(p => p.AxisLabel).ToArray());
                // Each axis is titled with the name of the series placed on it.
                Assert.Equal("Visits", chart.Area.AxisY.Title);
                Assert.Equal("Revenue", chart.Area.AxisY2.Title);

                string folder = Path.Combine(Path.GetTempPath(), "chart-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(folder);
                string file = chart.RenderToFile(folder);
                Assert.EndsWith(".png", file);
                using (var image = Image.FromFile(Path.Combine(folder, file)))
                    Assert.Equal(new Size(620, 210), image.Size);
                Directory.Delete(folder, true);
            }

            using (var chart = new ChartUnderTest())
            {
                // Ten values from 0 to 10 in five buckets give a width of 2, so each bucket holds
                // two values: 0 and 1, 2 and 3, up to 8 and 10 in the last one.
                chart.AddHistogram(5, "Sizes", new[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 10 }, v => v);
                var histogram = chart.Chart.Series.Single();
                Assert.Equal(SeriesChartType.Column, histogram.ChartType);
                Assert.Equal(new[] { 2.0, 2.0, 2.0, 2.0, 2.0 }, histogram.Points.Select(p => p.YValues[0]).ToArray());
                Assert.Equal("0-2", histogram.Points[0].AxisLabel);
                Assert.Equal(20.0, chart.Area.AxisY2.Maximum);
            }
        }

        [Fact]
        public void ChartRules()
        {
            using (var chart = new ChartUnderTest())
            {
                var columns = chart.AddSeries(SeriesChartType.Column, "Sizes", "MB", Months, m => m, m => 0.5);
                // The assertions run after rendering, so they see the chart as rendered.
                chart.RenderToSpecificFile(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png"));
                // With the default per-point colours, each of the three months gets its own border
                // colour; the second chart turns this off and expects a single colour.
                Assert.Equal(3, columns.Points.Select(p => p.BorderColor).Distinct().Count());
                Assert.True(chart.Area.AxisY.IsStartedFromZero);
                // With every value at 0.5, the test expects the Y axis to start at zero with an
                // interval of 1.
                Assert.Equal(1, chart.Area.AxisY.Interval);
                // A limit of 2 keeps the first two of the three months.
                Assert.Equal(2, chart.AddSeriesWithMaxRows(SeriesChartType.Column, "First two", "MB", 2, Months, m => m, m => 1).Points.Count);
            }

            using (var chart = new ChartUnderTest { UniqueColorsPerPoint = false, YAxisStartsFromZero = false })
            {
                var columns = chart.AddSeries(SeriesChartType.Column, "Sizes", "MB", Months, m => m, m => 50);
                chart.RenderToSpecificFile(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png"));
                Assert.Single(columns.Points.Select(p => p.BorderColor).Distinct());
                Assert.False(chart.Area.AxisY.IsStartedFromZero);
            }

            using (var chart = new ChartUnderTest { ChartDimensions = new Size(300, 200) })
            {
                var labels = new[] { "A label that is far too long", "Twelve chars", "Short", "Other" };
                var pie = chart.AddSeries(SeriesChartType.Pie, "Share", "%", labels, l => l, l => l == "Other" ? 1 : 40);
                var texts = pie.Points.Select(p => p.AxisLabel).ToList();
                // A label longer than twelve characters is cut to eleven characters plus "...";
                // "Twelve chars" is exactly twelve and is kept whole.
                Assert.Contains("A label tha...", texts);
                Assert.Contains("Twelve chars", texts);
                Assert.Contains("Short", texts);
                // The "Other" point is expected first, renamed "Other Items" and set to explode
                // out of the pie.
                Assert.Equal("Other Items", texts[0]);
                Assert.Equal("true", pie.Points[0]["Exploded"]);
            }
        }
    }
}
