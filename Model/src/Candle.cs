/*
 * Holds one price candle built from individual strikes. Each strike is stored by its tick time,
 * and the open, close, high and low are adjusted from it, with listeners told of each changed
 * value through PropertyChanged. DeleteStrike rebuilds those values from the remaining strikes,
 * and Precision tracks the most decimal places seen so far.
 */
namespace Model
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ComponentModel;
    using System.Globalization;

    public class Candle : INotifyPropertyChanged
    {
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public double Open { get; set; }
        public double High { get; set; }
        public double Low { get; set; }
        public double Close { get; set; }
        public DateTime Date { get; set; }
        public double Volume { get; set; }
        /// <summary>
        /// Strike values keyed by the time built from Strike.TimePoint ticks, so a second strike at
        /// the same tick replaces the first.
        /// </summary>
        public Dictionary<DateTime, double> Strikes { get; set; }
        public int Precision { get; private set; }

        public Candle()
        {
            Strikes = new Dictionary<DateTime, double>();
        }

        /// <summary>
        /// Strikes are copied into a new dictionary, so adding to or removing from the copy leaves
        /// the source untouched. PropertyChanged handlers are not carried over.
        /// </summary>
        public Candle(Candle candle)
        {
            Start = candle.Start;
            End = candle.End;
            Open = candle.Open;
            High = candle.High;
            Low = candle.Low;
            Close = candle.Close;
            Date = candle.Date;
            Volume = candle.Volume;
            Precision = candle.Precision;
            Strikes = new Dictionary<DateTime, double>(candle.Strikes);
        }

        public void UpdateCandle(Strike strike)
        {
            DateTime strikeDate = new DateTime(strike.TimePoint);
            Strikes[strikeDate] = strike.Value;
            UpdatePrecision(strike.Value);

            // Open and Close move only when the strike falls before Start or after End, so a
            // strike inside the current range changes neither.
            if (Start > strikeDate)
            {
                Start = strikeDate;
                Open = strike.Value;
                NotifyPropertyChanged("Open");
            }

            if (End < strikeDate)
            {
                End = strikeDate;
                Close = strike.Value;
                NotifyPropertyChanged("Close");
            }

            if (Low > strike.Value)
            {
                Low = strike.Value;
                NotifyPropertyChanged("Low");
            }

            if (High < strike.Value)
            {
                High = strike.Value;
                NotifyPropertyChanged("High");
            }

            Volume = Close;
            NotifyPropertyChanged("Volume");
        }

        public void DeleteStrike(Strike strike)
        {
            DateTime strikeDate = new DateTime(strike.TimePoint);

            if (Strikes.ContainsKey(strikeDate))
            {
                Strikes.Remove(strikeDate);

                if (Strikes.Count == 0)
                {
                    return;
                }

                // Open and close are rebuilt from the latest and earliest remaining keys, and high
                // and low from all remaining values. When no strikes are left, the earlier values
                // stay.
                Close = (from KeyValuePair<DateTime, double> g in Strikes
                                where g.Key == Strikes.Keys.Max()
                                select g).First().Value;

                Open = (from KeyValuePair<DateTime, double> g in Strikes
                               where g.Key == Strikes.Keys.Min()
                               select g).First().Value;

                High = Strikes.Values.Max();
                Low = Strikes.Values.Min();
            }

        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        public override string ToString()
        {
            return Date.ToString();
        }

        private void UpdatePrecision(double value)
        {
            string valueString = value.ToString(CultureInfo.InvariantCulture);
            int separator = valueString.IndexOf('.');
            if (separator < 0)
            {
                return;
            }

            // Counts the digits after the point in the invariant text. For example, 1.2345 has
            // length 6 and separator 1, giving precision 4. Precision only ever grows, and a value
            // without a point leaves it unchanged.
            int precision = valueString.Length - separator - 1;
            Precision = Math.Max(Precision, precision);
        }
    }
}
