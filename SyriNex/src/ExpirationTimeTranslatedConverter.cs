using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using SyriNex.Utils;

namespace SyriNex
{
    /// <summary>
    /// The expiration text of a trade box in the program's language: ExpirationTimeConverter's text
    /// with its status key or its duration translated. A duration such as "5Minutes" is the
    /// resource String_5Minutes where the language has one, else the number and the translated
    /// unit ("90 Minutes"); the time of a fixed expiration stays as it is.
    /// </summary>
    public class ExpirationTimeTranslatedConverter : IValueConverter
    {
        private static readonly string[] Units = { "Hours", "Minutes", "Seconds" };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = (string)new ExpirationTimeConverter().Convert(value, targetType, parameter, culture);
            if (text.StartsWith("EOptionStatus_", StringComparison.Ordinal))
            {
                return Localization.GetUIString(text);
            }

            var unit = Units.FirstOrDefault(x => text.EndsWith(x, StringComparison.Ordinal));
            if (unit == null)
            {
                return text;
            }

            var key = "String_" + text;
            var translated = Localization.GetUIString(key);
            return translated != key ? translated : text.Substring(0, text.Length - unit.Length) + " " + Localization.GetUIString(unit);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
