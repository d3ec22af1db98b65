/*
 * Turns a nullable TimeSpan into day, hour, minute and second parts with localized unit labels, as
 * a one-way WPF binding converter; null and sub-second spans both show zero seconds.
 */
using System;
using System.Windows.Data;

namespace SyriNex.Converters
{
    public class TimeSpanToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxing to TimeSpan? accepts null or a boxed TimeSpan; any other type throws
            // InvalidCastException.
            TimeSpan? timeSpan = (TimeSpan?)value;
            if (timeSpan == null)
                return "0" + Utils.Localization.GetUIString("second");

            string formatString = "{0}{1}{2}{3}";
            // Parts are tested on Duration() so negative spans still show, with their sign; zero
            // parts are dropped, e.g. 1 day 5 min 3 s yields three parts, each ending in a space.
            string result = string.Format(formatString,
                                          timeSpan.Value.Duration().Days > 0 ? string.Format("{0:0}" + Utils.Localization.GetUIString("day") + " ", timeSpan.Value.Days) : string.Empty,
                                          timeSpan.Value.Duration().Hours > 0 ? string.Format("{0:0}" + Utils.Localization.GetUIString("hour") + " ", timeSpan.Value.Hours) : string.Empty,
                                          timeSpan.Value.Duration().Minutes > 0 ? string.Format("{0:0}" + Utils.Localization.GetUIString("minute") + " ", timeSpan.Value.Minutes) : string.Empty,
                                          timeSpan.Value.Duration().Seconds > 0 ? string.Format("{0:0}" + Utils.Localization.GetUIString("second") + " ", timeSpan.Value.Seconds) : string.Empty);
            if (result.EndsWith(", ")) result = result.Substring(0, result.Length - 2);

            // Empty when every part is zero, such as a span under one second.
            if (string.IsNullOrEmpty(result))
                result = "0" + Utils.Localization.GetUIString("second");

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Parsing back is unsupported, so bindings must be one-way.
            throw new NotSupportedException();
        }
    }
}
