/*
 * Formats double or decimal amounts as money with the session's currency symbol, keeping any minus
 * sign ahead of the symbol. JPY amounts are cut to whole units and others get two decimals, while
 * values of other types pass through unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace SyriNex.Converters
{
    public class NumberSpecialRoundConverter : IValueConverter
    {
        private const string Jpy = "JPY";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is double)
            {
                var number = (double)value;
                // Formatting uses the current culture, not the culture argument; for JPY, 1234.9
                // truncates to "1,234", while for others 1234.5 becomes "1,234.50".
                var roundNumber = ApplicationContext.Current.Session.UserDetails.CurrencyText == Jpy ? string.Format("{0:#,###,###}", Math.Truncate(number)) : string.Format("{0:#,###,##0.00}", number);

                if (number < 0)
                {
                    // The minus sign is removed from the formatted text and put in front, so -12.5
                    // with "$" gives "-$12.50".
                    return "-" + ApplicationContext.Current.Session.UserDetails.CurrencySymbol + roundNumber.Replace("-", "");
                }
                if (number == 0)
                {
                    // Zero gets its own text because the JPY pattern prints nothing for 0.
                    return ApplicationContext.Current.Session.UserDetails.CurrencySymbol + "0";
                }

                return ApplicationContext.Current.Session.UserDetails.CurrencySymbol + roundNumber;
            }
            if (value is decimal)
            {
                var number = (decimal)value;
                var roundNumber = ApplicationContext.Current.Session.UserDetails.CurrencyText == Jpy ? string.Format("{0:#,###,###}", Math.Truncate(number)) : string.Format("{0:#,###,##0.00}", number);

                if (number < 0)
                {
                    return "-" + ApplicationContext.Current.Session.UserDetails.CurrencySymbol + roundNumber.Replace("-", "");
                }
                if (number == 0)
                {
                    return ApplicationContext.Current.Session.UserDetails.CurrencySymbol + "0";
                }

                return ApplicationContext.Current.Session.UserDetails.CurrencySymbol + roundNumber;
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
