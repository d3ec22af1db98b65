/*
 * Produces the payout text for the side chosen in a SoiModel: the session's lot amount times the
 * quantity, after the currency symbol and a space. A missing model, a bad quantity, or a side that
 * is unselected or disabled returns the converter parameter as fallback text.
 */
using System;
using System.Globalization;
using System.Windows.Data;

using Model.ClientModels;

namespace SyriNex.Converters
{
    public class NhlPayoutConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var defaultValue = parameter as string;
            if (values.Length < 2)
            {
                return defaultValue;
            }
            var soiModel = values[0] as SoiModel;
            if (soiModel == null)
            {
                return defaultValue;
            }

            int quantity;
            if (!int.TryParse(values[1].ToString(), out quantity) || quantity <= 0)
            {
                return defaultValue;
            }

            // High is checked first and needs CallEnabled, while Low needs PutEnabled; both give
            // the same amount, e.g. lot 1000 and quantity 3 give "3,000" in the current culture.
            if (soiModel.HighSelected && soiModel.CallEnabled)
            {
                return ApplicationContext.Current.Session.UserDetails.CurrencySymbol + " " + (ApplicationContext.Current.Session.UserDetails.LotAmount * quantity).ToString("N0");
            }
            if (soiModel.LowSelected && soiModel.PutEnabled)
            {
                return ApplicationContext.Current.Session.UserDetails.CurrencySymbol + " " + (ApplicationContext.Current.Session.UserDetails.LotAmount * quantity).ToString("N0");
            }
            return defaultValue;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
