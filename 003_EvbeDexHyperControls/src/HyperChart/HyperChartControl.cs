/*
 * Builds chart images from generic row collections using one MS Chart control with a single chart
 * area. The caller sets the public options, adds series with AddSeries, AddSeriesWithMaxRows or
 * AddHistogram, then calls RenderToFile or RenderToSpecificFile, and Dispose releases the control.
 * Series added in turn share per-axis state (unit lists, name lists, maxima). That state decides
 * which Y axis each series uses, the axis titles and colours, and whether FinalCleanup adds a
 * legend and fixes the interval. Styling in InitChartArea runs lazily, at the first AddSeries or
 * else at render time.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Web.UI.DataVisualization.Charting;
using EvbeDex.Common;
using EvbeDex.Common.RgbHslConverter;
using System.Drawing.Text;
using System.Runtime.InteropServices;

#endregion

namespace EvbeDex.HyperControls.HyperChart
{
    /// <summary>
    /// Helper class to create a chart object using MS chart
    /// </summary>
    public class HyperChartControl : IDisposable
    {
        #region Private Vars

        /// <summary>
        /// The chart everything draws into. It is created in the constructor and released by
        /// Dispose, so nothing should be added or rendered after Dispose.
        /// </summary>
        protected Chart chartControl;
        /// <summary>
        /// The only chart area, so every series is plotted here. Its AxisY and AxisY2 match index 0
        /// and 1 of the per-axis state arrays.
        /// </summary>
        protected ChartArea chartArea;

        #endregion

        #region Public Vars
        
        /// <summary>
        /// When true, a series whose units are not among the primary axis units goes to AxisY2.
        /// When false, every series goes to the primary axis.
        /// </summary>
        public bool UseSecondaryAxis = true;
        /// <summary>
        /// Only matters when the chart ends with exactly one series of type Bar, Column, Pyramid or
        /// Funnel; FinalCleanup then colours each point from SeriesColors.
        /// </summary>
        public bool UniqueColorsPerPoint = true;
        /// <summary>
        /// Read only in FinalCleanup, applies to the primary axis only, and is skipped in histogram
        /// mode.
        /// </summary>
        public bool YAxisStartsFromZero = true;
        /// <summary>
        /// Like YAxisStartsFromZero, this is applied to AxisY alone at render time and ignored for
        /// histograms.
        /// </summary>
        public bool ReverseYAxis = false;
        /// <summary>
        /// Read once by InitChartArea for the pixel size of the chart. Its width is also read on
        /// every AddSeries (to drop markers) and by SizeDownText (to cut pie labels), so a change
        /// after the first series affects those checks but not the image size.
        /// </summary>
        public Size ChartDimensions = new System.Drawing.Size(620, 210);

        #endregion

        #region "Defaults"

        /// <summary>
        /// A palette cycled by index. Series take it by series number, pie slices by row count and
        /// single-series points by position, so with ten entries the eleventh item reuses the first
        /// colour. Histograms always take entry 0.
        /// </summary>
        public Color[] SeriesColors = new Color[] { 
            ColorTranslator.FromHtml("#519CDE"),
            ColorTranslator.FromHtml("#FFAC3F"),
            ColorTranslator.FromHtml("#7ACE39"),
            ColorTranslator.FromHtml("#D34A4A"),
            ColorTranslator.FromHtml("#F7DB40"),
            ColorTranslator.FromHtml("#B183F7"),
            ColorTranslator.FromHtml("#64C9DB"),
            ColorTranslator.FromHtml("#2A912A"),
            ColorTranslator.FromHtml("#5954A8"),
            ColorTranslator.FromHtml("#91492A"),
        };

        #endregion

        #region Constructors

        /// <summary>
        /// The per-axis arrays have two slots, 0 for the primary Y axis and 1 for the secondary,
        /// and are indexed by the axis number chosen in AddSeries.
        /// </summary>
        public HyperChartControl()
        {
            chartControl = new Chart();
            chartArea = new ChartArea();
            chartControl.ChartAreas.Add(chartArea);

            UnitTypesPerAxis = new List<string>[] { new List<string>(), new List<string>() };
            SeriesNamesPerAxis = new List<string>[] { new List<string>(), new List<string>() };
            // Both maxima start at 0, so an axis that never receives a series counts as having a
            // maximum of 0 in FinalCleanup.
            MaxValuePerAxis = new double[2];
        }

        #endregion

        #region Public Interface

        /// <summary>
        /// Disposes of the underlying chart class
        /// Calling this frees the underlying memory immediately
        /// </summary>
        public void Dispose()
        {
            chartControl.Dispose();
        }

        /// <summary>
        /// Adds a histogram to the chart using the specified data set
        /// </summary>
        public void AddHistogram<T>(int sections, string seriesName, IEnumerable<T> dataset, Func<T, double> dataFunc)
        {
            // The histogram is built entirely by HistogramChartHelper on the shared chart, using
            // the first palette colour and percentages on the secondary axis.
            HistogramChartHelper helper = new HistogramChartHelper();
            helper.ShowPercentOnSecondaryYAxis = true;
            helper.SegmentIntervalNumber = sections;
            helper.CreateHistogram<T>(chartControl, seriesName, SeriesColors[0], dataset, dataFunc);

            // This flag makes FinalCleanup only grey the axis text and skip intervals, the legend,
            // axis reversal and per-point colours. It leaves the per-axis lists untouched.
            IsHistogramMode = true;
        }

        /// <summary>
        /// Applies the fixed look of the chart. It runs once, guarded by IsInitialized, from the
        /// first AddSeries or from FinalCleanup, and takes its pixel size from ChartDimensions at
        /// that moment.
        /// </summary>
        protected void InitChartArea()
        {
            chartControl.Visible = true;
            chartControl.BackColor = Color.White;
            chartControl.Width = new System.Web.UI.WebControls.Unit(ChartDimensions.Width, System.Web.UI.WebControls.UnitType.Pixel);
            chartControl.Height = new System.Web.UI.WebControls.Unit(ChartDimensions.Height, System.Web.UI.WebControls.UnitType.Pixel);
            chartControl.AntiAliasing = AntiAliasingStyles.All;
            chartControl.TextAntiAliasingQuality = TextAntiAliasingQuality.High;
            chartControl.BorderStyle = System.Web.UI.WebControls.BorderStyle.None;
            chartControl.ControlStyle.BorderWidth = System.Web.UI.WebControls.Unit.Empty;

            // These 3D options matter only while Enable3D is on; AddSeries turns it on for Pyramid
            // and Funnel and off for Radar.
            chartArea.Area3DStyle.IsClustered = true;
            chartArea.Area3DStyle.IsRightAngleAxes = true;

            // With no margin, the first and last X values sit on the plot edges. Bubble, bar and
            // column series switch the margin back on in AddSeries.
            chartArea.AxisX.IsMarginVisible = false;
            chartArea.AxisX.MajorGrid.Enabled = true;
            chartArea.AxisX.MajorGrid.LineColor = Color.FromArgb(237, 237, 237);
            chartArea.AxisX.MinorGrid.Enabled = false;
            chartArea.AxisX.LabelStyle.Font = new Font("Arial", 8, FontStyle.Regular, GraphicsUnit.Point);
            chartArea.AxisX.LineColor = Color.FromArgb(153, 153, 153);
            chartArea.AxisX.LineWidth = 1;
            chartArea.AxisX.LabelStyle.ForeColor = Color.FromArgb(85, 85, 85);
            chartArea.AxisX.MajorTickMark.LineColor = Color.FromArgb(187, 187, 187);

            chartArea.AxisY.TitleFont = new Font("Arial", 9, FontStyle.Regular, GraphicsUnit.Point);
            chartArea.AxisY.LabelStyle.Font = new Font("Arial", 8, FontStyle.Regular, GraphicsUnit.Point);
            chartArea.AxisY.TitleForeColor = Color.FromArgb(85, 85, 85);
            chartArea.AxisY.LineColor = Color.FromArgb(187, 187, 187);
            chartArea.AxisY.LabelStyle.ForeColor = Color.FromArgb(85, 85, 85);
            // The n0 format shows whole numbers with group separators, for example 12345.6 as
            // "12,346" under an English culture.
            chartArea.AxisY.LabelStyle.Format = "{0:n0}";
            chartArea.AxisY.MajorGrid.LineColor = Color.FromArgb(237, 237, 237);
            chartArea.AxisY.MajorTickMark.LineColor = Color.FromArgb(187, 187, 187);

            chartArea.AxisY2.TitleFont = new Font("Arial", 9, FontStyle.Regular, GraphicsUnit.Point);
            chartArea.AxisY2.LabelStyle.Font = new Font("Arial", 8, FontStyle.Regular, GraphicsUnit.Point);
            chartArea.AxisY2.TitleForeColor = Color.FromArgb(85, 85, 85);
            chartArea.AxisY2.LineColor = Color.FromArgb(187, 187, 187);
            chartArea.AxisY2.LabelStyle.ForeColor = Color.FromArgb(85, 85, 85);
            chartArea.AxisY2.LabelStyle.Format = "{0:n0}";
            chartArea.AxisY2.MajorGrid.LineColor = Color.FromArgb(187, 187, 187);
            chartArea.AxisY2.MajorTickMark.LineColor = Color.FromArgb(187, 187, 187);
            // The secondary axis draws no grid, so only the primary axis grid lines appear even
            // when both axes are used.
            chartArea.AxisY2.MajorGrid.Enabled = false;
            chartArea.AxisY2.MinorGrid.Enabled = false;

            IsInitialized = true;
        }

        /// <summary>
        /// Adds the specified data set as a new series to an existing HyperChart control. Updates the chart with the new or updated data
        /// </summary>
        /// <typeparam name="T">The class type of the data set (list)</typeparam>
        /// <param name="type">The type of chart to use for the data set</param>
        /// <param name="seriesName">The name of the series (used to produce a series title for label)</param>
        /// <param name="seriesUnits">The units of the series (data type). If the HyperChart Control has Multiple Data and UseSecondaryAxis is true the second set of units will attempt to use the Secondary Axis.</param>
        /// <param name="dataset">The list of data values (which should be a system.collections.generic.ienumerable of T)</param>
        /// <param name="labelFunc">A function with this signature: String MyFunc(T). This function should return the required string based on paramenter passed in from the object in the linq list</param>
        /// <param name="dataFunc">A function with this signature: Double MyFunc(T). This function should return the value used for the charting</param>
        public Series AddSeries<T>(SeriesChartType type, string seriesName, string seriesUnits, IEnumerable<T> dataset, Func<T, string> labelFunc, params Func<T, double>[] dataFunc)
        {
            // Packs the arguments into a definition. The data functions give each row's Y values
            // in order: the first is the plotted value and later ones become extra Y values. If
            // dataFunc is null, DataFuncs stays empty and no row yields a point.
            var ssd = new SeriesDataDefinition<T>();
            ssd.ChartType = type;
            ssd.SeriesName = seriesName;
            ssd.SeriesUnits = seriesUnits;
            ssd.DataSet = dataset;
            ssd.LabelFunc = labelFunc;
            if (dataFunc != null)
                foreach (var dataFuncEntry in dataFunc)
                    ssd.DataFuncs.Add(dataFuncEntry);
            
            // The list overload returns one Series per definition, so FirstOrDefault yields the
            // series just added.
            return AddSeries(new[] { ssd }).FirstOrDefault();
        }

        /// <summary>
        /// Adds the specified data set as a new series to an existing HyperChart control. Updates the chart with the new or updated data
        /// </summary>
        /// <typeparam name="T">The class type of the data set (list)</typeparam>
        /// <param name="type">The type of chart to use for the data set</param>
        /// <param name="seriesName">The name of the series (used to produce a series title for label)</param>
        /// <param name="seriesUnits">The units of the series (data type). If the HyperChart Control has Multiple Data and UseSecondaryAxis is true the second set of units will attempt to use the Secondary Axis.</param>
        /// <param name="maxRows">Maximum number of rows for the series</param>
        /// <param name="dataset">The list of data values (which should be a system.collections.generic.ienumerable of T)</param>
        /// <param name="labelFunc">A function with this signature: String MyFunc(T). This function should return the required string based on paramenter passed in from the object in the linq list</param>
        /// <param name="dataFunc">A function with this signature: Double MyFunc(T). This function should return the value used for the charting</param>
        public Series AddSeriesWithMaxRows<T>(SeriesChartType type, string seriesName, string seriesUnits, int maxRows, IEnumerable<T> dataset, Func<T, string> labelFunc, params Func<T, double>[] dataFunc)
        {
            var ssd = new SeriesDataDefinition<T>();
            ssd.ChartType = type;
            ssd.SeriesName = seriesName;
            ssd.SeriesUnits = seriesUnits;
            // Take limits the rows lazily. For example, maxRows 5 over 8 rows plots the first 5,
            // and the 3 dropped rows are not added to any "Other Items" slice because
            // TotalOfOtherRowsNotPassed stays 0.
            ssd.DataSet = dataset.Take(maxRows);
            ssd.LabelFunc = labelFunc;
            ssd.MaxRows = maxRows;
            if (dataFunc != null)
                foreach (var dataFuncEntry in dataFunc)
                    ssd.DataFuncs.Add(dataFuncEntry);

            return AddSeries(new[] { ssd }).FirstOrDefault();
        }

        /// <summary>
        /// Adds the specified data set as a new series to an existing HyperChart control. Updates the chart with the new or updated data
        /// </summary>
        /// <typeparam name="T">The class type of the data set (list)</typeparam>
        /// <param name="definition">Definition of the series to create</param>
        public Series AddSeries<T>(SeriesDataDefinition<T> definition)
        {
            // Lazy styling, so the first series triggers InitChartArea with the current
            // ChartDimensions.
            if (!IsInitialized)
                InitChartArea();

            // A series moves to axis 1 only if secondary axes are on, it is not Radar, axis 0
            // already has units, and its units are not among them. Example: "kg", then "kg", then
            // "%" gives axes 0, 0, 1. A later "mph" also goes to 1, because only axis 0 is
            // compared.
            var axisNum = 0;
            if (UseSecondaryAxis)
            {
                if (definition.ChartType != SeriesChartType.Radar && UnitTypesPerAxis[0].Count != 0 && UnitTypesPerAxis[0].Any(p => p.EqualsInvariant(definition.SeriesUnits)) == false)
                    axisNum = 1;
            }
            // Units and names are recorded per axis without duplicates. Their counts pick the axis
            // title and colour below and drive the legend and grey-out rules in FinalCleanup.
            if (UnitTypesPerAxis[axisNum].Any(p => p.EqualsInvariant(definition.SeriesUnits)) == false)
                UnitTypesPerAxis[axisNum].Add(definition.SeriesUnits);
            if (SeriesNamesPerAxis[axisNum].Any(p => p.EqualsInvariant(definition.SeriesName)) == false)
                SeriesNamesPerAxis[axisNum].Add(definition.SeriesName);

            var chartAxis = axisNum == 0 ? chartArea.AxisY : chartArea.AxisY2;

            // The count taken before adding, so the first series is 0. It picks the palette colour
            // and marker, and several cases below style series 0 differently.
            var seriesNum = chartControl.Series.Count;
            var seriesColor = SeriesColors[seriesNum % SeriesColors.Length];

            // Read only in the Area-family and Radar cases. It keeps later StackedArea fills
            // opaque, and it is always false for Radar, so every radar after the first gets alpha
            // 220.
            var stackedSeries = definition.ChartType == SeriesChartType.StackedArea || definition.ChartType == SeriesChartType.StackedArea100 || definition.ChartType == SeriesChartType.Range || definition.ChartType == SeriesChartType.SplineRange ||
                                definition.ChartType == SeriesChartType.StackedBar || definition.ChartType == SeriesChartType.StackedBar100 || definition.ChartType == SeriesChartType.StackedColumn || definition.ChartType == SeriesChartType.StackedColumn100 || definition.ChartType == SeriesChartType.RangeBar;

            Series currentSeries = new Series(definition.SeriesName);
            currentSeries.ChartType = definition.ChartType;
            currentSeries.IsVisibleInLegend = true;
            // Ties the series to AxisY2 exactly when the chosen axis is 1.
            currentSeries.YAxisType = chartAxis == chartArea.AxisY2 ? AxisType.Secondary : AxisType.Primary;
            chartControl.Series.Add(currentSeries);

            // Markers cycle by series number, so the sixth series (seriesNum 5) wraps back to
            // Circle. Circles get a smaller size than the other shapes in each case below.
            var markers = new[] { MarkerStyle.Circle, MarkerStyle.Diamond, MarkerStyle.Star5, MarkerStyle.Cross, MarkerStyle.Square };
            // Styling by chart type. Types without a case keep the library defaults apart from
            // name, type, legend visibility and axis.
            switch (definition.ChartType)
            {
                case SeriesChartType.Point:
                case SeriesChartType.FastPoint:
                    currentSeries.Color = GetPrimaryColor(seriesColor);
                    currentSeries.MarkerStyle = markers[seriesNum % markers.Length];
                    currentSeries.MarkerSize = currentSeries.MarkerStyle == MarkerStyle.Circle ? 8 : 10;
                    currentSeries.MarkerBorderWidth = 1;
                    currentSeries.MarkerBorderColor = GetBorderColor(seriesColor);
                    break;
                // Same styling as Point, but it also adds margin at the X axis ends; this setting
                // applies to the whole area.
                case SeriesChartType.Bubble:
                    chartArea.AxisX.IsMarginVisible = true;
                    currentSeries.Color = GetPrimaryColor(seriesColor);
                    currentSeries.MarkerStyle = markers[seriesNum % markers.Length];
                    currentSeries.MarkerSize = currentSeries.MarkerStyle == MarkerStyle.Circle ? 8 : 10;
                    currentSeries.MarkerBorderWidth = 1;
                    currentSeries.MarkerBorderColor = GetBorderColor(seriesColor);
                    break;
                case SeriesChartType.Line:
                case SeriesChartType.Spline:
                case SeriesChartType.StepLine:
                case SeriesChartType.FastLine:
                case SeriesChartType.ErrorBar:
                case SeriesChartType.Kagi:
                    // Lines use the darker border colour. The first series is drawn 2 px wide and
                    // later ones 1 px.
                    currentSeries.ShadowOffset = 0;
                    currentSeries.Color = GetBorderColor(seriesColor);
                    currentSeries.BorderColor = GetBorderColor(seriesColor);
                    currentSeries.BorderWidth = seriesNum == 0 ? 2 : 1;
                    // Error bars get no markers; every other line type gets white-outlined
                    // markers.
                    if (definition.ChartType != SeriesChartType.ErrorBar)
                    {
                        currentSeries.MarkerStyle = markers[seriesNum % markers.Length];
                        currentSeries.MarkerSize = currentSeries.MarkerStyle == MarkerStyle.Circle ? 6 : 7;
                        currentSeries.MarkerBorderWidth = 1;
                        currentSeries.MarkerBorderColor = Color.White;
                    }
                    // The LineTension custom property sets the curve tension that spline-based
                    // types use.
                    currentSeries["LineTension"] = "0.4";
                    break;
                case SeriesChartType.Area:
                case SeriesChartType.SplineArea:
                case SeriesChartType.StackedArea:
                case SeriesChartType.StackedArea100:
                    // The fill is a top-to-bottom gradient from the subtle (0.7) shade to the
                    // primary (0.5) shade. For non-stacked series after the first, both colours
                    // get alpha 0, so only the outline and markers are drawn over the first
                    // series.
                    currentSeries.Color = GetSecondaryColorSubtle(seriesColor);
                    if (seriesNum > 0 && !stackedSeries)
                        currentSeries.Color = Color.FromArgb(0, currentSeries.Color);
                    currentSeries.BackSecondaryColor = GetPrimaryColor(seriesColor);
                    if (seriesNum > 0 && !stackedSeries)
                        currentSeries.BackSecondaryColor = Color.FromArgb(0, currentSeries.BackSecondaryColor);
                    currentSeries.BackGradientStyle = GradientStyle.TopBottom;
                    currentSeries.BorderColor = GetBorderColor(seriesColor);
                    currentSeries.BorderWidth = seriesNum == 0 ? 2 : 2;
                    currentSeries["LineTension"] = "0.4";
                    currentSeries.MarkerStyle = markers[seriesNum % markers.Length];
                    currentSeries.MarkerSize = currentSeries.MarkerStyle == MarkerStyle.Circle ? 6 : 7;
                    currentSeries.MarkerBorderWidth = 1;
                    // First-series markers have an outline in the border colour and a light (0.9)
                    // fill. Later series have white outlines filled with the border colour.
                    currentSeries.MarkerBorderColor = seriesNum == 0 ? currentSeries.BorderColor : Color.White;
                    currentSeries.MarkerColor = seriesNum == 0 ? GetSecondaryColor(seriesColor) : GetBorderColor(seriesColor);
                    break;
                // Range types use the area gradient but no markers, and keep full opacity because
                // they count as stacked.
                case SeriesChartType.Range:
                case SeriesChartType.SplineRange:
                    currentSeries.Color = GetSecondaryColorSubtle(seriesColor);
                    currentSeries.BackSecondaryColor = GetPrimaryColor(seriesColor);
                    currentSeries.BackGradientStyle = GradientStyle.TopBottom;
                    currentSeries.BorderColor = GetBorderColor(seriesColor);
                    currentSeries.BorderWidth = seriesNum == 0 ? 2 : 2;
                    currentSeries["LineTension"] = "0.4";
                    break;
                // Radars after the first become slightly see-through (alpha 220). 3D is switched
                // off for the whole area, which overrides an earlier Pyramid or Funnel.
                case SeriesChartType.Radar:
                    currentSeries.Color = GetSecondaryColorSubtle(seriesColor);
                    currentSeries.BackSecondaryColor = GetPrimaryColor(seriesColor);
                    if (seriesNum > 0 && !stackedSeries)
                    {
                        currentSeries.Color = Color.FromArgb(220, currentSeries.Color);
                        currentSeries.BackSecondaryColor = Color.FromArgb(220, currentSeries.BackSecondaryColor);
                    }
                    currentSeries.BackGradientStyle = GradientStyle.TopBottom;
                    currentSeries.BorderColor = GetBorderColor(seriesColor);
                    currentSeries.BorderWidth = seriesNum == 0 ? 1 : 1;
                    chartArea.Area3DStyle.Enable3D = false;
                    currentSeries["RadarDrawingStyle"] = "Area";
                    currentSeries["AreaDrawingStyle"] = "Circle";
                    currentSeries["CircularLabelsStyle"] = "Auto";
                    break;
                // Only outside labels and drawing style are set here; slice colours are set per
                // point in the data loop below.
                case SeriesChartType.Pie:
                case SeriesChartType.Doughnut:
                    currentSeries.BorderWidth = 1;
                    currentSeries["PieLabelStyle"] = "Outside";
                    currentSeries["PieDrawingStyle"] = "Concave";
                    currentSeries.Font = new Font("Arial", 9, FontStyle.Regular, GraphicsUnit.Point);
                    break;
                // Horizontal bars use a left-to-right gradient. A PointWidth of 0.75 leaves gaps
                // between bars.
                case SeriesChartType.Bar:
                case SeriesChartType.StackedBar:
                case SeriesChartType.StackedBar100:
                case SeriesChartType.RangeBar:
                    chartArea.AxisX.IsMarginVisible = true;
                    currentSeries.Color = GetPrimaryColor(seriesColor);
                    currentSeries.BackSecondaryColor = GetSecondaryColorSubtle(seriesColor);
                    currentSeries.BackGradientStyle = GradientStyle.LeftRight;
                    currentSeries.BorderColor = GetBorderColor(seriesColor);
                    currentSeries.BorderWidth = 1;
                    currentSeries["PointWidth"] = "0.75";
                    break;
                // Columns mirror the bar styling with a top-to-bottom gradient from the subtle
                // shade to the primary shade.
                case SeriesChartType.Column:
                case SeriesChartType.StackedColumn:
                case SeriesChartType.StackedColumn100:
                case SeriesChartType.RangeColumn:
                    chartArea.AxisX.IsMarginVisible = true;
                    currentSeries.Color = GetSecondaryColorSubtle(seriesColor);
                    currentSeries.BackSecondaryColor = GetPrimaryColor(seriesColor);
                    currentSeries.BackGradientStyle = GradientStyle.TopBottom;
                    currentSeries.BorderColor = GetBorderColor(seriesColor);
                    currentSeries.BorderWidth = 1;
                    currentSeries["PointWidth"] = "0.75";
                    break;
                // Enabling 3D affects the whole chart area and so every series in it, until a
                // later Radar turns it off.
                case SeriesChartType.Pyramid:
                    chartArea.Area3DStyle.Enable3D = true;
                    currentSeries["Pyramid3DRotationAngle"] = "5";
                    currentSeries["Pyramid3DDrawingStyle"] = "SquareBase";
                    currentSeries["PyramidStyle"] = "YIsHeight";
                    currentSeries["PyramidLabelStyle"] = "OutsideInColumn";
                    currentSeries["PyramidOutsideLabelPlacement"] = "Right";
                    currentSeries["PyramidPointGap"] = "2";
                    currentSeries["PyramidMinPointHeight"] = "0";
                    currentSeries["PyramidValueType"] = "Linear";
                    break;
                // Funnel settings parallel the Pyramid ones, using a circular base, widths taken
                // from Y, and no gap between segments.
                case SeriesChartType.Funnel:
                    chartArea.Area3DStyle.Enable3D = true;
                    currentSeries["Funnel3DRotationAngle"] = "2";
                    currentSeries["Funnel3DDrawingStyle"] = "CircularBase";
                    currentSeries["FunnelStyle"] = "YIsWidth";
                    currentSeries["FunnelLabelStyle"] = "OutsideInColumn";
                    currentSeries["FunnelOutsideLabelPlacement"] = "Right";
                    currentSeries["FunnelPointGap"] = "0";
                    currentSeries["FunnelMinPointHeight"] = "0";
                    break;
            }

            // Axis text takes the series colour only while the axis has one unit type. The title
            // is the series name if the axis has one name, else the units if it has one unit type.
            // Example: "A" then "B" in kg on axis 0 gives titles "A" then "kg".
            var axisColor = UnitTypesPerAxis[axisNum].Count == 1 && definition.ChartType != SeriesChartType.Radar ? GetBorderColor(seriesColor) : Color.FromArgb(85, 85, 85);
            chartAxis.TitleForeColor = axisColor;
            chartAxis.LabelStyle.ForeColor = axisColor;
            if (definition.ChartType == SeriesChartType.Radar)
                chartAxis.Title = "";
            else if (SeriesNamesPerAxis[axisNum].Count == 1)
                chartAxis.Title = definition.SeriesName;
            else if (UnitTypesPerAxis[axisNum].Count == 1)
                chartAxis.Title = definition.SeriesUnits;
            else
                chartAxis.Title = "";

            // itemCount counts rows that produced values, including folded pie rows.
            // totalOfOtherRowsPassed collects small pie slices, and totalValueSum is the pie total
            // used for percentages.
            var itemCount = 0;
            var totalOfOtherRowsPassed = 0.0;
            var totalValueSum = 0.0;

            // Pies need the total before any slice is placed, so DataSet is enumerated twice and
            // each data function runs twice per row.
            if (definition.ChartType == SeriesChartType.Pie || definition.ChartType == SeriesChartType.Doughnut)
                foreach (var line in definition.DataSet)
                {
                    var dataPoints = new double[definition.DataFuncs.Count];
                    for (var i = 0; i < dataPoints.Length; i++)
                        dataPoints[i] = definition.DataFuncs[i](line);
                    if (dataPoints.Length > 0)
                        totalValueSum += dataPoints[0];
                }

            foreach (var line in definition.DataSet)
            {
                // handle multiple values per key (row)
                var dataPoints = new double[definition.DataFuncs.Count];
                for (var i = 0; i < dataPoints.Length; i++)
                    dataPoints[i] = definition.DataFuncs[i](line);
                // A row yields nothing when there are no data functions, and then itemCount stays
                // 0.
                if (dataPoints.Length > 0)
                {
                    itemCount++;
                    if (definition.ChartType == SeriesChartType.Pie || definition.ChartType == SeriesChartType.Doughnut)
                    {
                        // Slices under 3% of the total fold into the Other slice. Example: 50, 40,
                        // 8, 2 gives a total of 100, and 2 (2%) folds. If the total is 0 or less,
                        // every percent is 0 and all rows fold.
                        var percent = totalValueSum > 0d ? dataPoints[0] / totalValueSum : 0d;
                        if (percent < 0.03)
                        {
                            totalOfOtherRowsPassed += dataPoints[0];
                        }
                        else
                        {
                            // InsertXY at index 0 puts each slice in front, so slices end up in
                            // reverse data order. The colour follows itemCount, so folded rows use
                            // up palette positions: for 50, 2, 40 the slices get colours 0 and 2.
                            var s = SizeDownText(definition.LabelFunc(line), (int)chartControl.Width.Value);
                            currentSeries.Points.InsertXY(0, s, dataPoints[0]);
                            var color = SeriesColors[(itemCount - 1) % SeriesColors.Length];
                            DataPoint point = currentSeries.Points[0];
                            point.Color = color;
                            point.BorderColor = GetBorderColor(color);
                            point.LabelForeColor = GetPieTextcolor(color);
                        }
                    }
                    else
                    {
                        // AddY creates the point, and YValues is then replaced with every computed
                        // value, so extra data functions become extra Y values. LabelFunc supplies
                        // the X axis label.
                        var pointIndex = currentSeries.Points.AddY(dataPoints[0]);
                        var axLabelPoint = currentSeries.Points[pointIndex];
                        axLabelPoint.AxisLabel = definition.LabelFunc(line);
                        axLabelPoint.YValues = dataPoints;
                        if (definition.ChartType == SeriesChartType.Bubble && dataPoints.Length > 1)
                            axLabelPoint.Label = dataPoints[1].ToString();
                        if (definition.ChartType == SeriesChartType.Pyramid || definition.ChartType == SeriesChartType.Funnel)
                            axLabelPoint.Label = axLabelPoint.AxisLabel;
                    }
                    // Tracks the largest first value per axis, including rows folded into Other.
                    // FinalCleanup uses it to decide the interval.
                    MaxValuePerAxis[axisNum] = Math.Max(MaxValuePerAxis[axisNum], dataPoints[0]);
                }
            }
            // Adds the caller-supplied total for rows left out of DataSet to the Other amount.
            totalOfOtherRowsPassed += definition.TotalOfOtherRowsNotPassed;

            if (totalOfOtherRowsPassed > 0)
            {
                // Only pies and doughnuts show the Other amount. It is inserted last at index 0,
                // so it comes first, silver and exploded.
                if (definition.ChartType == SeriesChartType.Pie || definition.ChartType == SeriesChartType.Doughnut)
                {
                    currentSeries.Points.InsertXY(0, definition.OtherItemsText, totalOfOtherRowsPassed);
                    var color = Color.Silver;
                    DataPoint point = currentSeries.Points[0];
                    point.Color = color;
                    point.BorderColor = GetBorderColor(color);
                    point.LabelForeColor = GetPieTextcolor(color);
                    point["Exploded"] = "true";
                }
            }

            // Markers are dropped for narrow charts with many items, or below 15 px per item: 620
            // px with 50 items gives 12.4. With 0 items the division gives infinity, so markers
            // stay.
            if (ChartDimensions.Width < 350 && itemCount > 10)
                currentSeries.MarkerStyle = MarkerStyle.None;
            if (ChartDimensions.Width / (float)itemCount < 15)
                currentSeries.MarkerStyle = MarkerStyle.None;

            return currentSeries;
        }

        /// <summary>
        /// Calls AddSeries for all definitions in the list
        /// </summary>
        /// <typeparam name="T">The type for each definition</typeparam>
        /// <param name="definitions">List of definitions to add to this chart</param>
        public List<Series> AddSeries<T>(IEnumerable<SeriesDataDefinition<T>> definitions)
        {
            // Definitions are added in order, so each one's series number, colour and axis follow
            // its position in the list.
            var result = new List<Series>();
            foreach (var seriesDefinition in definitions)
                result.Add(AddSeries(seriesDefinition));
            return result;
        }

        /// <summary>
        /// Labels are cut to 11 characters, or 26 when the chart is wider than 400 px. "..." is
        /// added only when the cut text is at least two characters shorter than the original. If it
        /// is just one character shorter, the original is returned unchanged.
        /// </summary>
        private string SizeDownText(string s, int width)
        {
            int len = 11;
            if (ChartDimensions.Width > 400)
                len = 26;

            var shortened = TextHelper.SizeDownString(s, len);
            if (shortened.Length + 1 < s.Length)
                s = shortened + "...";

            return s;
        }

        /// <summary>
        /// Settings that depend on all the series added so far, applied just before saving. It runs
        /// on every render, and the legend check stops a second legend being added.
        /// </summary>
        private void FinalCleanup()
        {
            if (!IsInitialized)
                InitChartArea(); // force init if nothing rendered

            // A chart with only a histogram still passes through InitChartArea above before its
            // axis text is greyed here.
            if (IsHistogramMode)
            {
                Color neutralGrey = Color.FromArgb(85, 85, 85);
                chartArea.AxisY.TitleForeColor = neutralGrey;
                chartArea.AxisY.LabelStyle.ForeColor = neutralGrey;
                chartArea.AxisY2.TitleForeColor = neutralGrey;
                chartArea.AxisY2.LabelStyle.ForeColor = neutralGrey;
            }
            else
            {
                // An axis whose maximum is 5 or less gets an interval of 1. Because an unused
                // secondary axis keeps its maximum of 0, AxisY2 always gets interval 1 when it
                // holds no series.
                if (MaxValuePerAxis[0] <= 5) // force values above x to show
                    chartArea.AxisY.Interval = 1;
                if (MaxValuePerAxis[1] <= 5) // force values above x to show
                    chartArea.AxisY2.Interval = 1;
                // A legend is added only when some axis carries more than one series name and no
                // series is a pie, doughnut, pyramid or funnel, since those label their own
                // points. A chart rendered again keeps the legend it has.
                if (chartControl.Legends.Count == 0 && SeriesNamesPerAxis.Any(p => p.Count > 1) && chartControl.Series.All(p => p.ChartType != SeriesChartType.Pie && p.ChartType != SeriesChartType.Doughnut && p.ChartType != SeriesChartType.Pyramid && p.ChartType != SeriesChartType.Funnel))
                {
                    // Series[0] exists here, since a name count above one needs at least two
                    // AddSeries calls. Only radar legends are centred.
                    Legend legend = new Legend();
                    legend.Docking = Docking.Top;
                    legend.ForeColor = Color.FromArgb(85, 85, 85);
                    if (chartControl.Series[0].ChartType == SeriesChartType.Radar)
                        legend.Alignment = StringAlignment.Center;
                    chartControl.Legends.Add(legend);
                }
                // An axis with several series names loses the series colour set in AddSeries and
                // turns grey, because that colour would match only one of them.
                if (SeriesNamesPerAxis[0].Count > 1)
                {
                    var neutralGrey = Color.FromArgb(85, 85, 85);
                    chartArea.AxisY.TitleForeColor = neutralGrey;
                    chartArea.AxisY.LabelStyle.ForeColor = neutralGrey;
                }
                if (SeriesNamesPerAxis[1].Count > 1)
                {
                    var neutralGrey = Color.FromArgb(85, 85, 85);
                    chartArea.AxisY2.TitleForeColor = neutralGrey;
                    chartArea.AxisY2.LabelStyle.ForeColor = neutralGrey;
                }
                chartArea.AxisY.IsReversed = ReverseYAxis;
                chartArea.AxisY.IsStartedFromZero = YAxisStartsFromZero;

                // Chosen when a single plain bar, column, pyramid or funnel series would otherwise
                // draw every point in the same colour.
                if (chartControl.Series.Count == 1 && UniqueColorsPerPoint)
                {
                    // force unique colors per point instead of using series colors
                    var series = chartControl.Series[0];
                    if (series.ChartType == SeriesChartType.Bar || series.ChartType == SeriesChartType.Column || series.ChartType == SeriesChartType.Pyramid || series.ChartType == SeriesChartType.Funnel)
                    {
                        var entryCount = 0;
                        foreach (var entry in series.Points)
                        {
                            // Points cycle through the palette, so with 12 points the 11th and
                            // 12th reuse the first two colours.
                            var color = SeriesColors[entryCount % SeriesColors.Length];
                            entry.BorderColor = GetBorderColor(color);
                            entry.BorderWidth = 1;
                            if (series.ChartType == SeriesChartType.Bar)
                            {
                                entry.BackSecondaryColor = GetSecondaryColorSubtle(color);
                                entry.Color = GetPrimaryColor(color);
                                entry.BackGradientStyle = GradientStyle.LeftRight;
                            }
                            else if (series.ChartType == SeriesChartType.Pyramid || series.ChartType == SeriesChartType.Funnel)
                            {
                                entry.Color = GetPrimaryColor(color);
                                entry.BackGradientStyle = GradientStyle.None;
                            }
                            else
                            {
                                entry.Color = GetSecondaryColorSubtle(color);
                                entry.BackSecondaryColor = GetPrimaryColor(color);
                                entry.BackGradientStyle = GradientStyle.TopBottom;
                            }
                            entryCount++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Renders under a generated file name in the given folder.
        /// </summary>
        public string RenderToFile(string path)
        {
            return RenderToFile(path, null);
        }

        public string RenderToFile(string path, string specificFilename)
        {
            // With no name given, a GUID in "N" form (32 hex digits) plus ".png" is used. The
            // caller gets back only the file name, not the full path.
            if (specificFilename.IsNullOrEmpty())
                specificFilename = Guid.NewGuid().ToString("N") + ".png";

            FinalCleanup();

            string sPath = System.IO.Path.Combine(path, specificFilename);
            chartControl.SaveImage(sPath);

            return specificFilename;
        }

        /// <summary>
        /// Takes a full path and returns just its file-name part, for example "c:\out\a.png" gives
        /// "a.png".
        /// </summary>
        public string RenderToSpecificFile(string pathAndFilename)
        {
            FinalCleanup();

            chartControl.SaveImage(pathAndFilename);

            return System.IO.Path.GetFileName(pathAndFilename);
        }

        #endregion
        
        #region Class Defs

        /// <summary>
        /// Defines a single series on the graph or chart.
        /// </summary>
        /// <typeparam name="T">The data row type</typeparam>
        public class SeriesDataDefinition<T>
        {
            /// <summary>
            /// Holds everything AddSeries reads for one series; fields left unset keep the defaults
            /// below.
            /// </summary>
            public string SeriesName;
            public string SeriesUnits;
            /// <summary>
            /// Defaults to 10. AddSeriesWithMaxRows overwrites it with its own limit.
            /// </summary>
            public int MaxRows = 10;
            /// <summary>
            /// Spline is the chart type used when the caller does not set one.
            /// </summary>
            public SeriesChartType ChartType = SeriesChartType.Spline;
            public IEnumerable<T> DataSet;
            public Func<T, string> LabelFunc;
            /// <summary>
            /// Runs in list order for each row. Entry 0 gives the plotted value, pie share and axis
            /// maximum, and later entries give extra Y values.
            /// </summary>
            public List<Func<T, double>> DataFuncs = new List<Func<T, double>>();
            /// <summary>
            /// The label of the pie or doughnut slice that gathers small rows and
            /// TotalOfOtherRowsNotPassed.
            /// </summary>
            public string OtherItemsText = "Other Items";
            /// <summary>
            /// An amount for rows the caller left out of DataSet; it is added to the Other slice
            /// only for pie and doughnut charts.
            /// </summary>
            public double TotalOfOtherRowsNotPassed = 0;
        }

        public enum ChartTypes
        {
            Bar,
            Line,
            Area,
            Pie
        }

        #endregion

        #region Helper Methods and Props

        /// <summary>
        /// Uses the RGBHSL helper with 0.5. The result is the main fill for points, bars and
        /// pie-related shades.
        /// </summary>
        public static System.Drawing.Color GetPrimaryColor(System.Drawing.Color c)
        {
            return RGBHSL.SetBrightness(c, 0.5);
        }

        /// <summary>
        /// The 0.9 shade is used only as the fill of first-series markers on area charts.
        /// </summary>
        public static System.Drawing.Color GetSecondaryColor(System.Drawing.Color c)
        {
            return RGBHSL.SetBrightness(c, 0.9);
        }

        /// <summary>
        /// The 0.7 shade is the softer end of the area, column, range and bar gradients.
        /// </summary>
        public static System.Drawing.Color GetSecondaryColorSubtle(System.Drawing.Color c)
        {
            return RGBHSL.SetBrightness(c, 0.7);
        }

        /// <summary>
        /// Uses RGBHSL.ModifyBrightness with 0.6. The result serves for outlines, line colours,
        /// marker borders and single-unit axis text.
        /// </summary>
        public static System.Drawing.Color GetBorderColor(System.Drawing.Color c)
        {
            return RGBHSL.ModifyBrightness(c, 0.6);
        }

        /// <summary>
        /// The 0.4 variant colours pie and doughnut label text so that each label matches its
        /// slice.
        /// </summary>
        public static System.Drawing.Color GetPieTextcolor(System.Drawing.Color c)
        {
            return RGBHSL.ModifyBrightness(c, 0.4);
        }

        protected System.Drawing.Color GetBorderColorDark(System.Drawing.Color c)
        {
            return RGBHSL.ModifyBrightness(c, 0.2);
        }

        public bool Is64BitMode
        {
            // IntPtr is 8 bytes in a 64-bit process and 4 bytes in a 32-bit one.
            get { return IntPtr.Size == 8; }
        }

        #endregion

        #region "States/Flags"

        /// <summary>
        /// Distinct unit strings per axis. Axis 0's list decides whether a new series moves to the
        /// secondary axis.
        /// </summary>
        protected List<string>[] UnitTypesPerAxis;

        /// <summary>
        /// Distinct series names per axis. A count above one on any axis brings in the legend and
        /// turns that axis's text grey.
        /// </summary>
        protected List<string>[] SeriesNamesPerAxis;

        /// <summary>
        /// The largest first Y value seen per axis, starting at 0.
        /// </summary>
        protected double[] MaxValuePerAxis;

        /// <summary>
        /// Set by InitChartArea so that the styling runs only once.
        /// </summary>
        protected bool IsInitialized = false;

        /// <summary>
        /// Set by AddHistogram. It switches FinalCleanup to its histogram branch even if other
        /// series were added.
        /// </summary>
        protected bool IsHistogramMode = false;

        #endregion
    }
}
