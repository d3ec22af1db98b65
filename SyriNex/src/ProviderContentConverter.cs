/*
 * Builds a path to an operator content file by joining the operator content directory, a slash and
 * the file name given as the converter parameter; the bound value is ignored.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace SyriNex
{
    public class ProviderContentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var filename = parameter.ToString();
            return ApplicationContext.Current.Settings.GetOperatorContentDirectory() + "/"+filename;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new NotSupportedException();
        }
    }
}
