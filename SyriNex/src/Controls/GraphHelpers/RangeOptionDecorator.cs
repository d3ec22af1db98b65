using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using Model;
using ModulusFE;
using ModulusFE.LineStudies;
using LineStudy = ModulusFE.LineStudies.LineStudy;

namespace SyriNex.Controls.GraphHelpers
{
    /// <summary>
    /// Decorator for the Range trade boxes, which are bought between their two boundaries: it draws
    /// both boundaries and follows them, and a strike line at the latest close. A picked side marks
    /// the boundaries as the trade's markers will: a call (the price ends inside the range) marks
    /// the lower boundary as up and the upper as down, a put the other way round.
    /// </summary>
    public class RangeOptionDecorator : IGraphOptionDecorator
    {
        private readonly Brush lineBrush;
        private TradeBoxBasic tradeBox;
        private LineStudy strikeLineStudy;
        private LineStudy topLine;
        private LineStudy bottomLine;

        public RangeOptionDecorator(StockChartX chart)
        {
            Chart = chart;
            lineBrush = (Brush)Application.Current.FindResource("DarkGrayFontBrush");
        }

        public StockChartX Chart { get; private set; }

        public TradeBoxBasic TradeBox
        {
            get
            {
                return tradeBox;
            }
            set
            {
                Clear();
                tradeBox = value;
                if (tradeBox == null)
                {
                    return;
                }

                tradeBox.PropertyChanged += TradeBoxOnPropertyChanged;
                topLine = MoveLine(topLine, tradeBox.BoundaryAbove);
                bottomLine = MoveLine(bottomLine, tradeBox.BoundaryBelow);
            }
        }

        public void SetStrike(double strike)
        {
            if (strikeLineStudy == null)
            {
                strikeLineStudy = CreateLine(strike, Brushes.DarkGray);
            }
            else
            {
                strikeLineStudy.SetXYValues(0, 0, 0, strike);
            }
        }

        public void OnCallSelected(double strike)
        {
            MarkSide(true);
        }

        public void OnPutSelected(double strike)
        {
            MarkSide(false);
        }

        public void Clear()
        {
            foreach (var line in new[] { topLine, bottomLine, strikeLineStudy })
            {
                if (line != null)
                {
                    Chart.RemoveObject(line);
                }
            }

            topLine = bottomLine = strikeLineStudy = null;
            if (tradeBox != null)
            {
                tradeBox.PropertyChanged -= TradeBoxOnPropertyChanged;
            }
        }

        private void MarkSide(bool isCall)
        {
            if (topLine == null || bottomLine == null)
            {
                return;
            }

            bottomLine.LineStudyValue = new CustomHorLineValueGetter(isCall);
            topLine.LineStudyValue = new CustomHorLineValueGetter(!isCall);
            Chart.Update();
        }

        private void TradeBoxOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "BoundaryAbove")
            {
                topLine = MoveLine(topLine, tradeBox.BoundaryAbove);
            }
            else if (e.PropertyName == "BoundaryBelow")
            {
                bottomLine = MoveLine(bottomLine, tradeBox.BoundaryBelow);
            }
        }

        /// <summary>
        /// Puts a boundary line at the boundary's value, creating it the first time; a boundary
        /// that is not a number leaves the line as it is.
        /// </summary>
        private LineStudy MoveLine(LineStudy line, string boundary)
        {
            double value;
            if (!double.TryParse(boundary, NumberStyles.Any, CultureInfo.InvariantCulture, out value))
            {
                return line;
            }

            if (line == null)
            {
                line = CreateLine(value, lineBrush);
                line.StrokeType = LinePattern.Dot;
                line.LineStudyValue = new CustomHorLineValueGetter();
            }
            else
            {
                line.SetXYValues(value, value, value, value);
            }

            Chart.Update();
            return line;
        }

        private LineStudy CreateLine(double value, Brush brush)
        {
            var line = Chart.CreateLineStudy(LineStudy.StudyTypeEnum.StaticLine, Guid.NewGuid().ToString(), brush);
            line.Selectable = false;
            line.StrokeThickness = 1;
            line.SetXYValues(value, value, value, value);
            return line;
        }
    }
}
