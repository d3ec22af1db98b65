/*
 * Shows a bound value as text with the session's currency symbol put directly in front, with no
 * space, so 250 with "$" becomes "$250".
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace SyriNex
{
    class AddCurrencyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The text comes from the value's own ToString, not from the culture argument.
            var val = value.ToString();
            val = ApplicationContext.Current.Session.UserDetails.CurrencySymbol + val;
            return val;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new NotSupportedException();
        }
    }
}
