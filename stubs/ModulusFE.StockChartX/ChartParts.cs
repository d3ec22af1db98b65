// Stand-in for ModulusFE StockChartX, the commercial chart library: the
// panels, series and settings objects the chart hands out. They hold what is set on them; the
// chart draws from them.
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;

namespace ModulusFE
{
    public enum TickBoxPosition
    {
        Vertical,
        Horizontal
    }

    public enum YGridStepType
    {
        Auto
    }

    public enum InfoPanelPositionEnum
    {
        TopLeft
    }

    public enum SeriesTypeEnum
    {
        LINE,
        OHLC
    }

    /// <summary>
    /// A panel of the chart: panel 0 shows the prices, further panels are stacked below it. The
    /// chart draws the panels itself, so a panel is not in the visual tree.
    /// </summary>
    public class ChartPanel : Control
    {
        internal ChartPanel(int index)
        {
            Index = index;
        }

        public int Index { get; private set; }

        public Brush TitleBarButtonForeground { get; set; }

        public Brush TitleBarBackground { get; set; }

        public Brush YAxesBackground { get; set; }

        public bool CloseBox { get; set; }

        public bool MinimizeBox { get; set; }

        public bool MaximizeBox { get; set; }

        /// <summary>
        /// A tenth of the value range the panel showed when it was last drawn.
        /// </summary>
        public double CurrentYScaleStep { get; internal set; }
    }

    /// <summary>
    /// The canvas of a panel's value axis. The plain chart draws no axis, so none is created.
    /// </summary>
    public class YAxisCanvas : Canvas
    {
    }

    /// <summary>
    /// The canvas that holds the panels. The plain chart draws its panels itself, so none is created.
    /// </summary>
    public class PanelsContainer : Canvas
    {
    }

    /// <summary>
    /// A series title shown above a panel. The plain chart shows no titles.
    /// </summary>
    public class SeriesTitleLabel
    {
    }

    /// <summary>
    /// The look of the chart scroller; kept as set, the plain chart draws no scroller.
    /// </summary>
    public class ChartScrollerProperties
    {
        public double Height { get; set; }

        public Brush HandleStroke { get; set; }

        public Brush Background { get; set; }

        public Brush HandleBackgroundProhibited { get; set; }

        public Brush HandleBackground { get; set; }

        public Brush TrendBackground { get; set; }

        public Brush TrendStroke { get; set; }

        public Brush ThumbBackground { get; set; }

        public Brush ThumbStroke { get; set; }
    }

    /// <summary>
    /// A row of values, one per chart record (null where the record has none).
    /// </summary>
    public class Series
    {
        internal Series()
        {
            Values = new List<double?>();
            Selectable = true;
            StrokeColor = Colors.Black;
            UpColor = Colors.Black;
            DownColor = Colors.Black;
        }

        internal List<double?> Values { get; private set; }

        public TickBoxPosition TickBox { get; set; }

        public bool Selectable { get; set; }

        public SeriesTypeEnum SeriesType { get; set; }

        public Color StrokeColor { get; set; }

        public Color UpColor { get; set; }

        public Color DownColor { get; set; }
    }
}
