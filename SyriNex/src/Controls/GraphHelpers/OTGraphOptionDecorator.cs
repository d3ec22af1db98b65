using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using ModulusFE;
using ModulusFE.LineStudies;
using LineStudy = ModulusFE.LineStudies.LineStudy;
using EOptionStatus = Model.EOptionStatus;

namespace SyriNex.Controls.GraphHelpers
{
    /// <summary>
    /// Represents a decorator for visual display of a single OT/BST tradebox on the chart.
    /// </summary>
    public class OTGraphOptionDecorator : IGraphOptionDecorator
    {
        private readonly Brush lineBrush;

        /// <summary>
        /// The strike line.
        /// </summary>
        private LineStudy strikeLineStudy;
        /// <summary>
        /// The top line of the OT range.
        /// </summary>
        private LineStudy topLine;
        /// <summary>
        /// The bottom line of the OT range.
        /// </summary>
        private LineStudy bottomLine;

        private StockChartX chart;
        public StockChartX Chart
        {
            get
            {
                return chart;
            }
            private set
            {
                chart = value;
            }
        }

        public OTGraphOptionDecorator(StockChartX chart)
        {
            Chart = chart;
            lineBrush = (Brush)Application.Current.FindResource("DarkGrayFontBrush");
        }
        private Model.TradeBoxBasic tradebox;
        public Model.TradeBoxBasic TradeBox
        {
            get
            {
                return tradebox;
            }
            set
            {
                // Clear old values.
                Clear();

                // Clear ran before this assignment, so it unsubscribed from the previous trade box
                // rather than the new one.
                tradebox = value;
                // The boundary lines and the status listener exist only while the option is
                // Opened. Parse throws on a boundary string that is not a number.
                if (tradebox.OptionStatus == EOptionStatus.Opened)
                {
                    TradeBox.PropertyChanged += TradeBoxOnPropertyChanged;
                    topLine = CreateLine(double.Parse(TradeBox.BoundaryAbove, CultureInfo.InvariantCulture), lineBrush);
                    bottomLine = CreateLine(double.Parse(TradeBox.BoundaryBelow, CultureInfo.InvariantCulture), lineBrush);
                }

                double value2;
                // Unlike the boundaries, a strike that is not a number just leaves the strike line
                // out.
                if (double.TryParse(TradeBox.Strike, NumberStyles.Any, CultureInfo.InvariantCulture, out value2))
                {
                    strikeLineStudy = CreateLine(value2, Brushes.DarkGray, false);
                }
            }
        }

        public void OnCallSelected(double strike)
        {
            // The boundary lines exist only for an Opened option, so otherwise a selection changes
            // nothing.
            if (topLine == null || bottomLine == null) return;
            topLine.Stroke = lineBrush;
            // The other side is hidden with a transparent stroke instead of being removed, so
            // switching sides only recolours the existing lines.
            bottomLine.Stroke = Brushes.Transparent;
            Chart.Update();
        }

        public void OnPutSelected(double strike)
        {
            if (topLine == null || bottomLine == null) return;
            topLine.Stroke = Brushes.Transparent;
            bottomLine.Stroke = lineBrush;
            Chart.Update();
        }

        public void SetStrike(double strike)
        {
            if (strikeLineStudy == null)
            {
                strikeLineStudy = CreateLine(strike, Brushes.DarkGray, false);
            }
            else
            {
                strikeLineStudy.SetXYValues(0, 0, 0, strike);
            }
        }

        public void Clear()
        {
            if (topLine != null)
                Chart.RemoveObject(topLine);
            topLine = null;
            if (bottomLine != null)
                Chart.RemoveObject(bottomLine);
            bottomLine = null;
            if (strikeLineStudy != null)
                Chart.RemoveObject(strikeLineStudy);
            strikeLineStudy = null;
            if (TradeBox != null)
            {
                // For a standard event, removing a handler that was never attached does nothing,
                // so this also runs for trade boxes that were not Opened.
                TradeBox.PropertyChanged -= TradeBoxOnPropertyChanged;
            }
        }

        private void TradeBoxOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName.Equals("OptionStatus"))
            {
                // Leaving Opened removes only the boundaries and stops listening. The strike line
                // stays.
                if (TradeBox.OptionStatus != EOptionStatus.Opened)
                {
                    if (topLine != null)
                        Chart.RemoveObject(topLine);
                    topLine = null;
                    if (bottomLine != null)
                        Chart.RemoveObject(bottomLine);
                    bottomLine = null;
                    if (TradeBox != null)
                    {
                        TradeBox.PropertyChanged -= TradeBoxOnPropertyChanged;
                    }
                }
            }
            else if (propertyChangedEventArgs.PropertyName.Equals("BoundaryAbove"))
            {
                // The boundary lines exist whenever this handler is attached, because it is
                // detached in the same step that removes them.
                double value = double.Parse(TradeBox.BoundaryAbove, CultureInfo.InvariantCulture);
                topLine.SetXYValues(value, value, value, value);
                Chart.Update();
            }
            else if (propertyChangedEventArgs.PropertyName.Equals("BoundaryBelow"))
            {
                double value = double.Parse(TradeBox.BoundaryBelow, CultureInfo.InvariantCulture);
                bottomLine.SetXYValues(value, value, value, value);
                Chart.Update();
            }
        }

        /// <summary>
        /// Creates a non-selectable horizontal line at the given price, dotted unless told
        /// otherwise.
        /// </summary>
        private LineStudy CreateLine(double strike, Brush brush, bool dotted = true)
        {
            LineStudy line = Chart.CreateLineStudy(
                    LineStudy.StudyTypeEnum.StaticLine,
                    Guid.NewGuid().ToString(),
                    brush);
            line.LineStudyValue = new CustomHorLineValueGetter();
            line.Selectable = false;
            if (dotted) line.StrokeType = LinePattern.Dot;
            line.StrokeThickness = 1;
            line.SetXYValues(strike, strike, strike, strike);
            return line;
        }
    }
}
