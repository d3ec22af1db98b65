/*
 * Shows half the spread of a trade box in pips, with a sign set by the converter parameter: "0"
 * gives a plus sign, and any other value gives a minus sign with the same size.
 */
using Model;
using System;
using System.Globalization;
using System.Windows.Data;

namespace SyriNex.Converters
{
    public class TradeBoxSpreadBoundaryConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var tradeBox = value as TradeBoxBasic;
            if (tradeBox == null) return string.Empty;
            // E.g. boundaries 1.2010 and 1.2000 with pip size 0.0001 give midpoint 1.2005 and
            // "5.00"; both boundary strings must parse as decimals.
            var midpoint = (decimal.Parse(tradeBox.BoundaryAbove) + decimal.Parse(tradeBox.BoundaryBelow))/2;
            if (parameter.ToString() == "0")
            {
                return "+" + string.Format("{0:0.00}", (decimal.Parse(tradeBox.BoundaryAbove) - midpoint)/tradeBox.PipSize);
            }
            return "-" + string.Format("{0:0.00}", (decimal.Parse(tradeBox.BoundaryAbove) - midpoint)/tradeBox.PipSize);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
