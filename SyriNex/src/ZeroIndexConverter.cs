/*
 * Shows only the first item of a ListView, and only while the static Enable switch is on; all
 * other items, and every item when it is off, are collapsed.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace SyriNex
{
    internal class ZeroIndexConverter : IValueConverter
    {
        /// <summary>
        /// Shared by every instance, so one setting applies to all bindings that use this
        /// converter.
        /// </summary>
        static public bool Enable { get; set; }

        static ZeroIndexConverter()
        {
            Enable = false;
        }

        public object Convert(object value, Type TargetType, object parameter, CultureInfo culture)
        {
            var item = (ListViewItem)value;

            var control = ItemsControl.ItemsControlFromItemContainer(item) as ListView;
            int index = control.ItemContainerGenerator.IndexFromContainer(item);

            if (!Enable)
            {
                return Visibility.Collapsed;
            }
            return (index == 0 ? Visibility.Visible : Visibility.Collapsed);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
