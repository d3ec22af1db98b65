/*
 * Splits two quote strings into their shared leading part and the tails that differ, and the
 * parameter picks one part: 0 the shared part, 1 the upper tail, 2 the lower tail, anything else
 * empty. Empty input on either side gives empty text.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace SyriNex.Converters
{
    public class TradeBoxSpreadBoundaryDifferenceConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string tempResult;
            var upper = values[0].ToString();
            var lower = values[1].ToString();

            if (!string.IsNullOrEmpty(lower) && !string.IsNullOrEmpty(upper))
            {
                // Both strings lose their last character together until they match, for at most
                // ten rounds; a string shrinking to one character ends the search.
                var i = 10;
                while (upper != lower && i > 0)
                {
                    if (upper.Length > 1)
                    {
                        upper = upper.Remove(upper.Length - 1);
                    }
                    else
                    {
                        i = 0;
                    }
                    if (lower.Length > 1)
                    {
                        lower = lower.Remove(lower.Length - 1);
                    }
                    else
                    {
                        i = 0;
                    }
                    i = i - 1;
                }
                // i stays positive only when a match came within nine trims, e.g. "1.2345" and
                // "1.2350" match as "1.23" after two; otherwise the whole upper value is used as
                // the shared part.
                if (i > 0)
                {
                    tempResult = lower.ToString();
                }
                else
                {
                    tempResult = values[0].ToString();
                }
                switch (int.Parse(parameter.ToString()))
                {
                    case 0:
                        return tempResult;
                    case 1:
                        // When the shared part is as long as the whole value, the whole value is
                        // returned instead of an empty tail.
                        if (values[0].ToString().Length > tempResult.Length)
                        {
                            return values[0].ToString().Substring(tempResult.Length);
                        }
                        return values[0].ToString();
                    case 2:
                        if (values[1].ToString().Length > tempResult.Length)
                        {
                            return values[1].ToString().Substring(tempResult.Length);
                        }
                        return values[1].ToString();
                    default:
                        return string.Empty;
                }
            }
            return string.Empty;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
