/*
 * Decides whether buying is allowed from four bound values in a fixed order: option status,
 * quantity, connected flag and data-loaded flag. Each failed check returns false at once, and a
 * demo parameter skips both flags.
 */
using Model;
using System;
using System.Globalization;
using System.Windows.Data;

namespace SyriNex.Converters
{
    public class HLBuyAllowedConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length < 4)
            {
                return false;
            }
            // A null status is not rejected, and only a non-null status other than Opened blocks
            // buying.
            if (values[0] != null)
            {
                string optionStatus = values[0].ToString();
                if (!optionStatus.Equals(EOptionStatus.Opened.ToString()))
                {
                    return false;
                }
            }
            int quantity;
            // AllowThousands with the current culture lets text such as "1,000" parse to 1000,
            // while zero, negatives and unparsable text block buying.
            if (!(int.TryParse(values[1].ToString(), NumberStyles.AllowThousands, null, out quantity) && quantity > 0))
            {
                return false;
            }
            // A parameter string "True" turns on demo mode; a string that is not a boolean makes
            // bool.Parse throw, and a parameter that is not a string counts as not demo.
            bool isDemo = parameter is string && bool.Parse((string)parameter);
            if (isDemo)
            {
                return true;
            }
            bool isConnected;
            if (!bool.TryParse(values[2].ToString(), out isConnected))
            {
                return false;
            }
            bool isDataLoaded;
            if (!bool.TryParse(values[3].ToString(), out isDataLoaded))
            {
                return false;
            }
            // Both flags are needed to allow buying.
            return isConnected && isDataLoaded;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
