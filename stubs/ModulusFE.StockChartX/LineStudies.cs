// Stand-in for ModulusFE StockChartX, the commercial chart library: the
// line studies the chart keeps and draws as plain lines. A study's points are (record index,
// value) pairs set by SetXYValues(x1, y1, x2, y2): a horizontal line lies at y2, a vertical line
// at record x2, a trend line runs from (x1, y1) to (x2, y2), a user text stands at (x1, y1).
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ModulusFE.Interfaces;

namespace ModulusFE.LineStudies
{
    public enum LinePattern
    {
        Solid,
        Dot
    }

    public class LineStudy : INotifyPropertyChanged
    {
        public enum StudyTypeEnum
        {
            TRENDLINE,
            HORIZONTALLINE,
            FIBRETRACEMENT,
            VERTICALLINE,
            USERTEXT,
            StaticLine
        }

        /// <summary>
        /// Where the value text of LineStudyValue stands: at the right end below the line, or at
        /// the left end above it.
        /// </summary>
        public enum ValuePresenterAlignmentType
        {
            RightBottom,
            Left
        }

        private bool selected;
        private IValueBridge<LineStudy> lineStudyValue;

        internal LineStudy(StockChartX chart, StudyTypeEnum studyType, string key, Brush stroke, object[] extraArgs)
        {
            Chart = chart;
            StudyType = studyType;
            Key = key;
            Stroke = stroke;
            ExtraArgs = extraArgs;
            Selectable = true;
            StrokeThickness = 1;
            Opacity = 1;
            X1 = Y1 = X2 = Y2 = double.NaN;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        internal StockChartX Chart { get; private set; }

        internal string Key { get; private set; }

        internal double X1 { get; private set; }

        internal double Y1 { get; private set; }

        internal double X2 { get; private set; }

        internal double Y2 { get; private set; }

        public StudyTypeEnum StudyType { get; private set; }

        /// <summary>
        /// True while the user has this study selected (by a click on it).
        /// </summary>
        public bool Selected
        {
            get
            {
                return selected;
            }
            internal set
            {
                if (selected == value)
                    return;
                selected = value;
                OnPropertyChanged("Selected");
            }
        }

        public bool Selectable { get; set; }

        public double StrokeThickness { get; set; }

        public LinePattern StrokeType { get; set; }

        public Brush Stroke { get; set; }

        public double Opacity { get; set; }

        public ValuePresenterAlignmentType ValuePresenterAlignment { get; set; }

        /// <summary>
        /// The bridge whose Value is shown beside the line; it is told the line's value (y2)
        /// whenever the line moves.
        /// </summary>
        public IValueBridge<LineStudy> LineStudyValue
        {
            get
            {
                return lineStudyValue;
            }
            set
            {
                lineStudyValue = value;
                if (value != null)
                {
                    value.AttachDataSupplier(this, new[] { typeof(double) });
                    if (!double.IsNaN(Y2))
                        value.NotifyDataChanged(Y2);
                }
            }
        }

        /// <summary>
        /// The arguments the study was created with.
        /// </summary>
        public object[] ExtraArgs { get; internal set; }

        public void SetXYValues(double x1, double y1, double x2, double y2)
        {
            X1 = x1;
            Y1 = y1;
            X2 = x2;
            Y2 = y2;
            if (lineStudyValue != null)
                lineStudyValue.NotifyDataChanged(y2);
        }

        private void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class HorizontalLine : LineStudy
    {
        internal HorizontalLine(StockChartX chart, StudyTypeEnum studyType, string key, Brush stroke, object[] extraArgs)
            : base(chart, studyType, key, stroke, extraArgs)
        {
        }
    }

    /// <summary>
    /// A vertical line at a record, labelled with the third of its arguments.
    /// </summary>
    public class VerticalLine : LineStudy
    {
        // The label. The program finds this field by its name, through reflection, to move a
        // label down (its Margin.Top is the label's distance from the top of the panel).
        private readonly TextBlock Ⴀ = new TextBlock();

        internal VerticalLine(StockChartX chart, StudyTypeEnum studyType, string key, Brush stroke, object[] extraArgs)
            : base(chart, studyType, key, stroke, extraArgs)
        {
            SetLabelText();
        }

        /// <summary>
        /// The element that shows the label.
        /// </summary>
        public FrameworkElement Element
        {
            get { return Ⴀ; }
        }

        /// <summary>
        /// The study itself.
        /// </summary>
        public LineStudy LineStudy
        {
            get { return this; }
        }

        internal TextBlock Label
        {
            get { return Ⴀ; }
        }

        /// <summary>
        /// Replaces the arguments (and with them the label) and redraws the chart.
        /// </summary>
        public void SetArgs(object[] args)
        {
            ExtraArgs = args;
            SetLabelText();
            Chart.Update();
        }

        private void SetLabelText()
        {
            Ⴀ.Text = ExtraArgs != null && ExtraArgs.Length > 2 && ExtraArgs[2] != null
                ? ExtraArgs[2].ToString()
                : string.Empty;
        }
    }
}
