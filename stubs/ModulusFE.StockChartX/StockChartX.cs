// Stand-in for ModulusFE StockChartX, the commercial chart library.
// The chart keeps the records (one per timestamp), the OHLC series, panels, indicators and line
// studies that the program hands it, answers what the program reads back from them, and draws
// plainly: panel 0 shows the close prices as a line (high-low bars in OHLC mode) and the line
// studies as lines with their labels; indicators are kept but neither calculated nor drawn.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ModulusFE.Indicators;
using ModulusFE.LineStudies;

namespace ModulusFE
{
    public class StockChartX : Control
    {
        private readonly List<DateTime> timestamps = new List<DateTime>();
        private readonly Dictionary<string, Series[]> ohlcSeries = new Dictionary<string, Series[]>();
        private readonly List<ChartPanel> panels = new List<ChartPanel>();
        private readonly List<Indicator> indicators = new List<Indicator>();
        private readonly List<LineStudy> lineStudies = new List<LineStudy>();
        private bool frozen;

        // The study that AddLineStudy handed over for the user to draw with the mouse.
        private LineStudy drawingStudy;

        // Where panel 0 was last drawn: its area, first record and record count, value range.
        private Rect priceArea = Rect.Empty;
        private int shownFirst;
        private int shownCount;
        private double shownMin;
        private double shownMax;

        public StockChartX()
        {
            Focusable = true;
            ChartScrollerProperties = new ChartScrollerProperties();
            Loaded += (sender, args) => Raise(ChartLoaded, this);
        }

        public class UserDrawingCompleteEventArgs : EventArgs
        {
            internal UserDrawingCompleteEventArgs()
            {
            }
        }

        /// <summary>
        /// Raised when the user has drawn the line study that AddLineStudy handed over.
        /// </summary>
        public event EventHandler<UserDrawingCompleteEventArgs> UserDrawingComplete;

        /// <summary>
        /// Raised when the visible records change through scrolling or zooming.
        /// </summary>
        public event EventHandler ChartScroll;

        /// <summary>
        /// Raised when the chart is loaded into the window.
        /// </summary>
        public event EventHandler ChartLoaded;

        /// <summary>
        /// Raised, with the indicator as sender, when the user confirms a new indicator.
        /// </summary>
        public event EventHandler IndicatorDialogOk;

        /// <summary>
        /// Raised, with the indicator as sender, when the user drops a new indicator; the chart
        /// has removed it by then.
        /// </summary>
        public event EventHandler IndicatorDialogCancel;

        #region Settings (kept as set)

        public Brush CalendarBackground { get; set; }

        public bool DisplayTitles { get; set; }

        public bool XGrid { get; set; }

        public bool YGrid { get; set; }

        public Brush GridStroke { get; set; }

        public Brush CrossHairsStroke { get; set; }

        public Point CrossHairsPosition { get; set; }

        public bool CrossHairs { get; set; }

        public bool OptimizePainting { get; set; }

        public bool RealTimeXLabels { get; set; }

        public bool UseVolumeUpDownColors { get; set; }

        public YGridStepType YGridStepType { get; set; }

        public int ScalePrecision { get; set; }

        public bool ThreeDStyle { get; set; }

        public Brush IndicatorDialogLabelForeground { get; set; }

        public Brush IndicatorDialogBackground { get; set; }

        public InfoPanelPositionEnum InfoPanelPosition { get; set; }

        public bool DisableZoomArea { get; set; }

        public double RightChartSpace { get; set; }

        public bool KeepZoomLevel { get; set; }

        public bool IsChartScrollerVisible { get; set; }

        public ChartScrollerProperties ChartScrollerProperties { get; private set; }

        public string Symbol { get; set; }

        #endregion

        #region Records and series

        /// <summary>
        /// The first record shown.
        /// </summary>
        public int FirstVisibleRecord { get; set; }

        /// <summary>
        /// The record after the last one shown: RecordCount when the newest record is shown.
        /// </summary>
        public int LastVisibleRecord { get; set; }

        public int RecordCount
        {
            get { return timestamps.Count; }
        }

        /// <summary>
        /// Creates the open, high, low and close series of a symbol, in that order, on panel 0.
        /// </summary>
        public Series[] AddOHLCSeries(string symbol)
        {
            var series = new Series[4];
            for (int i = 0; i < series.Length; i++)
            {
                series[i] = new Series();
                series[i].Values.AddRange(new double?[timestamps.Count]);
            }
            ohlcSeries[symbol] = series;
            return series;
        }

        /// <summary>
        /// Sets the values of a symbol's series at a timestamp, adding the record if the chart
        /// does not hold that timestamp. A record added after the newest one while the newest is
        /// shown is shown too.
        /// </summary>
        public void AppendOHLCValues(string symbol, DateTime timestamp, double? open, double? high, double? low, double? close)
        {
            Series[] series;
            if (symbol == null || !ohlcSeries.TryGetValue(symbol, out series))
                throw new ArgumentException("No OHLC series for symbol " + symbol, "symbol");

            int index = timestamps.BinarySearch(timestamp);
            if (index < 0)
            {
                index = ~index;
                if (index == timestamps.Count && LastVisibleRecord == timestamps.Count)
                    LastVisibleRecord++;
                timestamps.Insert(index, timestamp);
                foreach (var group in ohlcSeries.Values)
                {
                    foreach (var row in group)
                        row.Values.Insert(index, null);
                }
            }

            series[0].Values[index] = open;
            series[1].Values[index] = high;
            series[2].Values[index] = low;
            series[3].Values[index] = close;
        }

        /// <summary>
        /// The index of the record at exactly this timestamp, or -1 if the chart holds none.
        /// </summary>
        public int GetTimeStampIndex(DateTime timestamp)
        {
            int index = timestamps.BinarySearch(timestamp);
            return index < 0 ? -1 : index;
        }

        public void DeleteTimestamps(DateTime[] timestampsToDelete)
        {
            foreach (var timestamp in timestampsToDelete)
            {
                int index = timestamps.BinarySearch(timestamp);
                if (index < 0)
                    continue;
                timestamps.RemoveAt(index);
                foreach (var group in ohlcSeries.Values)
                {
                    foreach (var row in group)
                        row.Values.RemoveAt(index);
                }
            }
            FirstVisibleRecord = Math.Min(FirstVisibleRecord, timestamps.Count);
            LastVisibleRecord = Math.Min(LastVisibleRecord, timestamps.Count);
        }

        /// <summary>
        /// Drops every record and every series value; series, panels, indicators and line studies
        /// stay.
        /// </summary>
        public void ClearAllSeries()
        {
            timestamps.Clear();
            foreach (var group in ohlcSeries.Values)
            {
                foreach (var row in group)
                    row.Values.Clear();
            }
            FirstVisibleRecord = 0;
            LastVisibleRecord = 0;
        }

        /// <summary>
        /// Removes an indicator from the chart.
        /// </summary>
        public void RemoveSeries(Series series)
        {
            var indicator = series as Indicator;
            if (indicator != null)
                indicators.Remove(indicator);
        }

        #endregion

        #region Panels and indicators

        public int PanelsCount
        {
            get { return panels.Count; }
        }

        public ChartPanel AddChartPanel()
        {
            var panel = new ChartPanel(panels.Count);
            panels.Add(panel);
            return panel;
        }

        /// <summary>
        /// The panel with this index, or null if there is none.
        /// </summary>
        public ChartPanel GetPanelByIndex(int index)
        {
            return index >= 0 && index < panels.Count ? panels[index] : null;
        }

        public IEnumerable<Indicator> IndicatorsCollection
        {
            get { return indicators.AsReadOnly(); }
        }

        /// <summary>
        /// Adds an indicator to a panel. With askUser the indicator dialog opens; OK raises
        /// IndicatorDialogOk, Cancel (or closing it) removes the indicator and raises
        /// IndicatorDialogCancel. Without it no event is raised.
        /// </summary>
        public Indicator AddIndicator(IndicatorType indicatorType, string name, ChartPanel panel, bool askUser)
        {
            var indicator = new Indicator(indicatorType, name, panel);
            indicators.Add(indicator);

            if (askUser)
            {
                var dialog = new IndicatorDialog(indicator, IndicatorDialogBackground, IndicatorDialogLabelForeground)
                {
                    Owner = Window.GetWindow(this)
                };
                dialog.Closed += (sender, args) =>
                {
                    if (dialog.Accepted)
                    {
                        Raise(IndicatorDialogOk, indicator);
                    }
                    else
                    {
                        RemoveSeries(indicator);
                        Update();
                        Raise(IndicatorDialogCancel, indicator);
                    }
                };
                dialog.Show();
            }
            return indicator;
        }

        public int GetIndicatorCountByType(IndicatorType indicatorType)
        {
            return indicators.Count(indicator => indicator.IndicatorType == indicatorType);
        }

        /// <summary>
        /// True for the indicators drawn over the prices (moving averages and bands), false for
        /// those that need a panel of their own.
        /// </summary>
        public bool IsOverlayIndicator(IndicatorType indicatorType)
        {
            switch (indicatorType)
            {
                case IndicatorType.BollingerBands:
                case IndicatorType.ExponentialMovingAverage:
                case IndicatorType.HighLowBands:
                case IndicatorType.SimpleMovingAverage:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The plain chart does not calculate indicators, so this only redraws.
        /// </summary>
        public void RecalculateIndicators()
        {
            Update();
        }

        #endregion

        #region Line studies

        public IEnumerable<LineStudy> LineStudiesCollection
        {
            get { return lineStudies.AsReadOnly(); }
        }

        /// <summary>
        /// Creates a line study for the user to draw: the next press, drag and release of the
        /// left mouse button on panel 0 sets its two points, then UserDrawingComplete is raised.
        /// </summary>
        public LineStudy AddLineStudy(LineStudy.StudyTypeEnum studyType, string name, Brush stroke)
        {
            if (drawingStudy != null && double.IsNaN(drawingStudy.Y2))
                lineStudies.Remove(drawingStudy);
            drawingStudy = CreateLineStudy(studyType, name, stroke);
            return drawingStudy;
        }

        /// <summary>
        /// Creates a line study that the program places with SetXYValues: a VerticalLine for
        /// VERTICALLINE, a HorizontalLine for HORIZONTALLINE and StaticLine. Every study is drawn
        /// on panel 0.
        /// </summary>
        public LineStudy CreateLineStudy(LineStudy.StudyTypeEnum studyType, string key, Brush stroke, int panelIndex = 0, object[] args = null)
        {
            LineStudy study;
            switch (studyType)
            {
                case LineStudy.StudyTypeEnum.VERTICALLINE:
                    study = new VerticalLine(this, studyType, key, stroke, args);
                    break;
                case LineStudy.StudyTypeEnum.HORIZONTALLINE:
                case LineStudy.StudyTypeEnum.StaticLine:
                    study = new HorizontalLine(this, studyType, key, stroke, args);
                    break;
                default:
                    study = new LineStudy(this, studyType, key, stroke, args);
                    break;
            }
            lineStudies.Add(study);
            return study;
        }

        public int GetLineStudyCountByType(LineStudy.StudyTypeEnum studyType)
        {
            return lineStudies.Count(study => study.StudyType == studyType);
        }

        public void RemoveObject(LineStudy study)
        {
            lineStudies.Remove(study);
            if (drawingStudy == study)
                drawingStudy = null;
            Update();
        }

        #endregion

        #region Drawing, scrolling and zooming

        /// <summary>
        /// Stops redrawing until Melt.
        /// </summary>
        public void Freeze()
        {
            frozen = true;
        }

        public void Melt()
        {
            frozen = false;
            InvalidateVisual();
        }

        /// <summary>
        /// Redraws the chart, unless it is frozen.
        /// </summary>
        public void Update()
        {
            if (!frozen)
                InvalidateVisual();
        }

        /// <summary>
        /// The value scale always fits the records shown, so this only redraws.
        /// </summary>
        public void ResetYScale(int panelIndex)
        {
            Update();
        }

        /// <summary>
        /// Shows every record.
        /// </summary>
        public void ResetZoom()
        {
            SetVisibleRecords(0, RecordCount);
        }

        /// <summary>
        /// Shows records further back; the window narrows at the first record.
        /// </summary>
        public void ScrollLeft(int records)
        {
            int first = Math.Max(FirstVisibleRecord - records, 0);
            SetVisibleRecords(first, Math.Max(LastVisibleRecord - records, first + 1));
        }

        /// <summary>
        /// Shows newer records; the window narrows at the newest record.
        /// </summary>
        public void ScrollRight(int records)
        {
            int last = Math.Min(LastVisibleRecord + records, RecordCount);
            SetVisibleRecords(Math.Min(FirstVisibleRecord + records, last - 1), last);
        }

        /// <summary>
        /// Shows fewer records, keeping the last one shown.
        /// </summary>
        public void ZoomIn(int records)
        {
            SetVisibleRecords(Math.Min(FirstVisibleRecord + records, LastVisibleRecord - 1), LastVisibleRecord);
        }

        /// <summary>
        /// Shows more records, keeping the last one shown.
        /// </summary>
        public void ZoomOut(int records)
        {
            SetVisibleRecords(FirstVisibleRecord - records, LastVisibleRecord);
        }

        private void SetVisibleRecords(int first, int last)
        {
            LastVisibleRecord = Math.Max(0, Math.Min(last, RecordCount));
            FirstVisibleRecord = Math.Max(0, Math.Min(first, LastVisibleRecord));
            Raise(ChartScroll, this);
            Update();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var fallback = Background ?? Brushes.Transparent;
            priceArea = Rect.Empty;
            shownCount = 0;
            if (panels.Count == 0)
            {
                drawingContext.DrawRectangle(fallback, null, new Rect(RenderSize));
                return;
            }

            // Panel 0 takes two shares of the height, every further panel one.
            double share = RenderSize.Height / (panels.Count + 1);
            double top = 0;
            foreach (var panel in panels)
            {
                double height = panel.Index == 0 ? 2 * share : share;
                var area = new Rect(0, top, RenderSize.Width, height);
                drawingContext.DrawRectangle(panel.Background ?? fallback, null, area);
                if (panel.Index == 0)
                    priceArea = area;
                top += height;
            }

            shownFirst = Math.Max(0, Math.Min(FirstVisibleRecord, RecordCount));
            shownCount = Math.Max(0, Math.Min(LastVisibleRecord, RecordCount)) - shownFirst;
            if (shownCount <= 0 || !FindValueRange())
            {
                shownCount = 0;
                return;
            }
            panels[0].CurrentYScaleStep = (shownMax - shownMin) / 10;

            drawingContext.PushClip(new RectangleGeometry(priceArea));
            foreach (var series in ohlcSeries.Values)
                DrawSeries(drawingContext, series);
            foreach (var study in lineStudies)
                DrawLineStudy(drawingContext, study);
            drawingContext.Pop();
        }

        // The value range of the records shown, with a twentieth of it as a margin on each side.
        private bool FindValueRange()
        {
            var values = ohlcSeries.Values
                .SelectMany(series => series)
                .SelectMany(row => row.Values.Skip(shownFirst).Take(shownCount))
                .Where(value => value.HasValue)
                .Select(value => value.Value)
                .ToList();
            if (values.Count == 0)
                return false;

            shownMin = values.Min();
            shownMax = values.Max();
            double margin = shownMax > shownMin ? (shownMax - shownMin) / 20 : Math.Max(Math.Abs(shownMax) / 100, 1e-6);
            shownMin -= margin;
            shownMax += margin;
            return true;
        }

        private double ToX(double record)
        {
            return priceArea.Left + (record - shownFirst + 0.5) * priceArea.Width / shownCount;
        }

        private double ToY(double value)
        {
            return priceArea.Bottom - (value - shownMin) * priceArea.Height / (shownMax - shownMin);
        }

        private double ToRecord(double x)
        {
            return shownFirst - 0.5 + (x - priceArea.Left) * shownCount / priceArea.Width;
        }

        private double ToValue(double y)
        {
            return shownMin + (priceArea.Bottom - y) * (shownMax - shownMin) / priceArea.Height;
        }

        private void DrawSeries(DrawingContext drawingContext, Series[] series)
        {
            var close = series[3];
            if (close.SeriesType == SeriesTypeEnum.OHLC)
            {
                double tick = Math.Max(1, priceArea.Width / shownCount / 3);
                for (int i = shownFirst; i < shownFirst + shownCount; i++)
                {
                    double? open = series[0].Values[i], high = series[1].Values[i], low = series[2].Values[i], last = close.Values[i];
                    if (!high.HasValue || !low.HasValue || !last.HasValue)
                        continue;
                    var pen = new Pen(new SolidColorBrush(!open.HasValue || last >= open ? close.UpColor : close.DownColor), 1);
                    double x = ToX(i);
                    drawingContext.DrawLine(pen, new Point(x, ToY(high.Value)), new Point(x, ToY(low.Value)));
                    if (open.HasValue)
                        drawingContext.DrawLine(pen, new Point(x - tick, ToY(open.Value)), new Point(x, ToY(open.Value)));
                    drawingContext.DrawLine(pen, new Point(x, ToY(last.Value)), new Point(x + tick, ToY(last.Value)));
                }
                return;
            }

            var geometry = new StreamGeometry();
            using (var context = geometry.Open())
            {
                bool inLine = false;
                for (int i = shownFirst; i < shownFirst + shownCount; i++)
                {
                    double? value = close.Values[i];
                    if (!value.HasValue)
                    {
                        inLine = false;
                        continue;
                    }
                    var point = new Point(ToX(i), ToY(value.Value));
                    if (inLine)
                        context.LineTo(point, true, false);
                    else
                        context.BeginFigure(point, false, false);
                    inLine = true;
                }
            }
            drawingContext.DrawGeometry(null, new Pen(new SolidColorBrush(close.StrokeColor), 1), geometry);
        }

        // The two ends of a study on panel 0, or false while it has no points yet.
        private bool TryGetEnds(LineStudy study, out Point start, out Point end)
        {
            start = end = new Point();
            if (shownCount <= 0 || double.IsNaN(study.Y2))
                return false;

            switch (study.StudyType)
            {
                case LineStudy.StudyTypeEnum.HORIZONTALLINE:
                case LineStudy.StudyTypeEnum.StaticLine:
                    start = new Point(priceArea.Left, ToY(study.Y2));
                    end = new Point(priceArea.Right, ToY(study.Y2));
                    break;
                case LineStudy.StudyTypeEnum.VERTICALLINE:
                    start = new Point(ToX(study.X2), priceArea.Top);
                    end = new Point(ToX(study.X2), priceArea.Bottom);
                    break;
                default:
                    start = new Point(ToX(study.X1), ToY(study.Y1));
                    end = new Point(ToX(study.X2), ToY(study.Y2));
                    break;
            }
            return true;
        }

        private void DrawLineStudy(DrawingContext drawingContext, LineStudy study)
        {
            Point start, end;
            if (!TryGetEnds(study, out start, out end))
                return;

            var brush = study.Stroke ?? Foreground ?? Brushes.Black;
            var pen = new Pen(brush, study.StrokeThickness + (study.Selected ? 1 : 0));
            if (study.StrokeType == LinePattern.Dot)
                pen.DashStyle = DashStyles.Dot;

            drawingContext.PushOpacity(study.Opacity);
            switch (study.StudyType)
            {
                case LineStudy.StudyTypeEnum.USERTEXT:
                    var args = study.ExtraArgs;
                    if (args != null && args.Length > 0 && args[0] != null)
                        drawingContext.DrawText(MakeText(args[0].ToString(), brush), start);
                    break;
                case LineStudy.StudyTypeEnum.FIBRETRACEMENT:
                    // The retracement levels between the two ends.
                    foreach (double level in new[] { 0, 0.236, 0.382, 0.5, 0.618, 1 })
                    {
                        double y = start.Y + (end.Y - start.Y) * level;
                        drawingContext.DrawLine(pen, new Point(Math.Min(start.X, end.X), y), new Point(Math.Max(start.X, end.X), y));
                    }
                    break;
                default:
                    drawingContext.DrawLine(pen, start, end);
                    break;
            }

            var vertical = study as VerticalLine;
            if (vertical != null && !string.IsNullOrEmpty(vertical.Label.Text))
                drawingContext.DrawText(MakeText(vertical.Label.Text, brush), new Point(start.X + 2, start.Y + vertical.Label.Margin.Top));

            if (study.LineStudyValue != null && !string.IsNullOrEmpty(study.LineStudyValue.Value))
            {
                var text = MakeText(study.LineStudyValue.Value, brush);
                drawingContext.DrawText(text, study.ValuePresenterAlignment == LineStudy.ValuePresenterAlignmentType.Left
                    ? new Point(priceArea.Left + 2, end.Y - text.Height)
                    : new Point(priceArea.Right - text.Width - 2, end.Y + 1));
            }
            drawingContext.Pop();
        }

        private FormattedText MakeText(string text, Brush brush)
        {
            return new FormattedText(text, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
                new Typeface(FontFamily, FontStyle, FontWeight, FontStretch), FontSize, brush,
                VisualTreeHelper.GetDpi(this).PixelsPerDip);
        }

        #endregion

        #region Mouse: drawing and selecting line studies

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            Focus();
            var point = e.GetPosition(this);
            if (shownCount <= 0 || !priceArea.Contains(point))
                return;

            if (drawingStudy != null)
            {
                drawingStudy.SetXYValues(ToRecord(point.X), ToValue(point.Y), ToRecord(point.X), ToValue(point.Y));
                CaptureMouse();
                e.Handled = true;
            }
            else
            {
                // A click selects the selectable studies that pass within 4 pixels of it.
                foreach (var study in lineStudies)
                {
                    Point start, end;
                    study.Selected = study.Selectable && TryGetEnds(study, out start, out end) && Distance(point, start, end) <= 4;
                }
            }
            InvalidateVisual();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (drawingStudy == null || !IsMouseCaptured || shownCount <= 0)
                return;
            var point = e.GetPosition(this);
            drawingStudy.SetXYValues(drawingStudy.X1, drawingStudy.Y1, ToRecord(point.X), ToValue(point.Y));
            InvalidateVisual();
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (drawingStudy == null || !IsMouseCaptured)
                return;
            ReleaseMouseCapture();
            drawingStudy = null;
            InvalidateVisual();
            var handler = UserDrawingComplete;
            if (handler != null)
                handler(this, new UserDrawingCompleteEventArgs());
        }

        private static double Distance(Point point, Point start, Point end)
        {
            var line = end - start;
            double length = line.LengthSquared;
            double along = length == 0 ? 0 : Math.Max(0, Math.Min(1, Vector.Multiply(point - start, line) / length));
            return (point - (start + along * line)).Length;
        }

        #endregion

        private static void Raise(EventHandler handler, object sender)
        {
            if (handler != null)
                handler(sender, EventArgs.Empty);
        }
    }
}
