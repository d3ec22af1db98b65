/*
 * Maps a grid length to a scale factor: star-sized lengths give 0.5, and fixed or auto lengths
 * give 1.0.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace SyriNex
{
    class VisibilityToScaleConerter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The bound value must be a GridLength; any other type makes the cast throw.
            return ((GridLength)value).IsStar ? 0.5 : 1.0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new NotSupportedException();
        }
    }
}
