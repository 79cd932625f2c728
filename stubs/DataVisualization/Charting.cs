// STAND-IN for the ASP.NET chart control, with only the members the HyperControls chart uses. It
// keeps what the code sets on the chart; SaveImage writes a plain PNG of the chart's size in its
// background colour and does not draw the chart.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Web.UI.WebControls;

namespace System.Web.UI.DataVisualization.Charting
{
    public enum SeriesChartType
    {
        Point, FastPoint, Bubble, Line, Spline, StepLine, FastLine, ErrorBar, Kagi, Area, SplineArea, StackedArea, StackedArea100,
        Range, SplineRange, Radar, Pie, Doughnut, Bar, StackedBar, StackedBar100, RangeBar, Column, StackedColumn, StackedColumn100,
        RangeColumn, Pyramid, Funnel
    }

    public enum AxisType { Primary, Secondary }

    public enum MarkerStyle { None, Square, Circle, Diamond, Cross, Star5 }

    public enum GradientStyle { None, LeftRight, TopBottom }

    public enum AntiAliasingStyles { None, Text, Graphics, All }

    public enum TextAntiAliasingQuality { Normal, SystemDefault, High }

    public enum Docking { Top, Right, Bottom, Left }

    /// <summary>
    /// The chart: its areas, series and legends.
    /// </summary>
    public class Chart : WebControl
    {
        public Chart()
        {
            ChartAreas = new Collection<ChartArea>();
            Series = new SeriesCollection();
            Legends = new Collection<Legend>();
        }

        public Collection<ChartArea> ChartAreas { get; private set; }
        public SeriesCollection Series { get; private set; }
        public Collection<Legend> Legends { get; private set; }
        public AntiAliasingStyles AntiAliasing { get; set; }
        public TextAntiAliasingQuality TextAntiAliasingQuality { get; set; }

        /// <summary>
        /// Writes a PNG of the chart's size filled with its background colour.
        /// </summary>
        public void SaveImage(string imageFileName)
        {
            int width = Width.IsEmpty ? 300 : (int)Width.Value;
            int height = Height.IsEmpty ? 300 : (int)Height.Value;
            using (var image = new Bitmap(width, height))
            {
                using (Graphics graphics = Graphics.FromImage(image))
                    graphics.Clear(BackColor.IsEmpty ? Color.White : BackColor);
                // Unlike the real chart control, which draws its areas, axes, series and legends
                // into the image, this stub never reads them. A saved file therefore shows only
                // the chart's size and background colour.
                image.Save(imageFileName, ImageFormat.Png);
            }
        }
    }

    public class SeriesCollection : Collection<Series>
    {
    }

    public class ChartArea
    {
        public ChartArea()
        {
            Area3DStyle = new ChartArea3DStyle();
            AxisX = new Axis();
            AxisY = new Axis();
            AxisY2 = new Axis();
        }

        public ChartArea3DStyle Area3DStyle { get; private set; }
        public Axis AxisX { get; private set; }
        public Axis AxisY { get; private set; }
        public Axis AxisY2 { get; private set; }
    }

    public class ChartArea3DStyle
    {
        public bool Enable3D { get; set; }
        public bool IsClustered { get; set; }
        public bool IsRightAngleAxes { get; set; }
    }

    public class Axis
    {
        public Axis()
        {
            MajorGrid = new Grid { Enabled = true };
            MinorGrid = new Grid();
            MajorTickMark = new TickMark();
            LabelStyle = new LabelStyle();
            Minimum = double.NaN;
            Maximum = double.NaN;
            Title = "";
        }

        public Grid MajorGrid { get; private set; }
        public Grid MinorGrid { get; private set; }
        public TickMark MajorTickMark { get; private set; }
        public LabelStyle LabelStyle { get; private set; }
        public bool IsMarginVisible { get; set; }
        public bool IsReversed { get; set; }
        public bool IsStartedFromZero { get; set; }
        public Color LineColor { get; set; }
        public int LineWidth { get; set; }
        public string Title { get; set; }
        public Font TitleFont { get; set; }
        public Color TitleForeColor { get; set; }
        public double Interval { get; set; }
        /// <summary>NaN: set from the data.</summary>
        public double Minimum { get; set; }
        /// <summary>NaN: set from the data.</summary>
        public double Maximum { get; set; }
    }

    public class Grid
    {
        public bool Enabled { get; set; }
        public Color LineColor { get; set; }
    }

    public class TickMark
    {
        public Color LineColor { get; set; }
    }

    public class LabelStyle
    {
        public Font Font { get; set; }
        public Color ForeColor { get; set; }
        public string Format { get; set; }
    }

    public class Legend
    {
        public Docking Docking { get; set; }
        public Color ForeColor { get; set; }
        public StringAlignment Alignment { get; set; }
    }

    /// <summary>
    /// Custom properties by name, as series and points keep them.
    /// </summary>
    public class DataPointCustomProperties
    {
        private readonly Dictionary<string, string> _custom = new Dictionary<string, string>();

        public string this[string name]
        {
            get { string value; return _custom.TryGetValue(name, out value) ? value : null; }
            set { _custom[name] = value; }
        }

        public Color Color { get; set; }
        public Color BorderColor { get; set; }
        public int BorderWidth { get; set; }
        public Color BackSecondaryColor { get; set; }
        public GradientStyle BackGradientStyle { get; set; }
        public Color LabelForeColor { get; set; }
        public string Label { get; set; }
        public string AxisLabel { get; set; }
        public MarkerStyle MarkerStyle { get; set; }
        public int MarkerSize { get; set; }
        public int MarkerBorderWidth { get; set; }
        public Color MarkerBorderColor { get; set; }
        public Color MarkerColor { get; set; }
        public Font Font { get; set; }
    }

    public class Series : DataPointCustomProperties
    {
        public Series(string name)
        {
            Name = name;
            Points = new DataPointCollection();
            ChartType = SeriesChartType.Column;
        }

        public string Name { get; set; }
        public SeriesChartType ChartType { get; set; }
        public bool IsVisibleInLegend { get; set; }
        public AxisType YAxisType { get; set; }
        public int ShadowOffset { get; set; }
        public DataPointCollection Points { get; private set; }
    }

    public class DataPoint : DataPointCustomProperties
    {
        public double XValue { get; set; }
        public double[] YValues { get; set; }
    }

    public class DataPointCollection : Collection<DataPoint>
    {
        /// <summary>
        /// Adds a point with the value; returns its index.
        /// </summary>
        public int AddY(double yValue)
        {
            Add(new DataPoint { XValue = Count + 1, YValues = new[] { yValue } });
            return Count - 1;
        }

        /// <summary>
        /// Adds a point whose X is a number, or a label shown on the axis; returns its index.
        /// </summary>
        public int AddXY(object xValue, double yValue)
        {
            var point = new DataPoint { YValues = new[] { yValue } };
            SetX(point, xValue, Count + 1);
            Add(point);
            return Count - 1;
        }

        public void InsertXY(int index, object xValue, params object[] yValue)
        {
            var point = new DataPoint { YValues = Array.ConvertAll(yValue, Convert.ToDouble) };
            SetX(point, xValue, index + 1);
            InsertItem(index, point);
        }

        private static void SetX(DataPoint point, object xValue, int position)
        {
            if (xValue is string)
            {
                point.AxisLabel = (string)xValue;
                point.XValue = position;
            }
            else
                point.XValue = Convert.ToDouble(xValue);
        }
    }
}
