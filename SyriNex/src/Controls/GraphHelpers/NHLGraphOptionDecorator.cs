/*
 * Keeps a strike line and a dotted call/put line on a StockChartX chart for one trade box.
 * SetStrike creates the gray strike line on first use and moves it afterwards. OnCallSelected and
 * OnPutSelected both go through SetLine, which replaces the dotted line at the strike with one
 * whose value getter gets the call or put flag. The two line fields are the only drawing state,
 * and Clear removes both and nulls them so the next calls draw fresh lines.
 */
using System;
using System.Windows;
using System.Windows.Media;
using ModulusFE;
using ModulusFE.LineStudies;
using LineStudy = ModulusFE.LineStudies.LineStudy;

namespace SyriNex.Controls.GraphHelpers
{
    public class NHLGraphOptionDecorator : IGraphOptionDecorator
    {
        private LineStudy strikeLineStudy;
        private LineStudy nhlLineStudy;
        private readonly Brush lineBrush;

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

        private Model.TradeBoxBasic tradeBox;
        public Model.TradeBoxBasic TradeBox
        {
            get
            {
                return tradeBox;
            }
            set
            {
                tradeBox = value;
            }
        }

        public NHLGraphOptionDecorator(StockChartX chart)
        {
            Chart = chart;
            // The brush is looked up once here; FindResource throws if the key is missing, so
            // construction needs the application resources loaded.
            lineBrush = (Brush)Application.Current.FindResource("DarkGrayFontBrush");
        }

        public void SetStrike(double strike)
        {
            // A null field means no strike line is on the chart yet, either after construction or
            // after Clear; otherwise the existing line is moved, so repeated calls never stack
            // lines.
            if (strikeLineStudy == null)
            {
                CreateLine(strike);
            }
            else
            {
                strikeLineStudy.SetXYValues(0, 0, 0, strike);
            }
        }

        public void OnCallSelected(double strike)
        {
            SetLine(strike, true);
        }

        public void OnPutSelected(double strike)
        {
            SetLine(strike, false);
        }

        /// <summary>
        /// Removes the side line and the strike line.
        /// </summary>
        public void Clear()
        {
            RemoveSideLine();
            if (strikeLineStudy != null)
            {
                Chart.RemoveObject(strikeLineStudy);
                strikeLineStudy = null;
            }
        }

        private void RemoveSideLine()
        {
            if (nhlLineStudy != null)
            {
                Chart.RemoveObject(nhlLineStudy);
                nhlLineStudy = null;
            }
        }

        private void SetLine(double strike, bool isCall)
        {
            // Removing the previous line first keeps at most one call/put line on the chart, so
            // switching from call to put replaces it.
            RemoveSideLine();

            nhlLineStudy = Chart.CreateLineStudy(LineStudy.StudyTypeEnum.StaticLine, Guid.NewGuid().ToString(), lineBrush);
            nhlLineStudy.ValuePresenterAlignment = LineStudy.ValuePresenterAlignmentType.Left;
            nhlLineStudy.LineStudyValue = new CustomHorLineValueGetter(isCall);
            nhlLineStudy.Selectable = false;
            nhlLineStudy.StrokeType = LinePattern.Dot;
            nhlLineStudy.StrokeThickness = 1;
            nhlLineStudy.SetXYValues(strike, strike, strike, strike);
            Chart.Update();
        }

        private void CreateLine(double strike)
        {
            strikeLineStudy = Chart.CreateLineStudy(
                LineStudy.StudyTypeEnum.StaticLine,
                Guid.NewGuid().ToString(),
                Brushes.DarkGray,
                0,
                new object[] { false, false, string.Empty, string.Empty });
            strikeLineStudy.Selectable = false;
            strikeLineStudy.Opacity = 0.8;
            strikeLineStudy.StrokeThickness = 1;
            strikeLineStudy.SetXYValues(0, 0, 0, strike);
        }
    }
}
