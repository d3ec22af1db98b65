/*
 * Produces the premium text for the side chosen in a SoiModel: that side's price times the
 * quantity, after the currency symbol and a space. Otherwise it returns the converter parameter as
 * fallback text.
 */
using System;
using System.Globalization;
using System.Windows.Data;

using Model.ClientModels;

namespace SyriNex.Converters
{
    public class NhlPremiumConverter : IMultiValueConverter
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

            // High uses CallPrice and wins when both sides are selected; e.g. CallPrice 250 and
            // quantity 4 give "1,000", rounded to whole units by N0.
            if (soiModel.HighSelected && soiModel.CallEnabled)
            {
                return ApplicationContext.Current.Session.UserDetails.CurrencySymbol + " " + (soiModel.CallPrice * quantity).ToString("N0");
            }
            // Low uses PutPrice and needs PutEnabled.
            if (soiModel.LowSelected && soiModel.PutEnabled)
            {
                return ApplicationContext.Current.Session.UserDetails.CurrencySymbol + " " + (soiModel.PutPrice * quantity).ToString("N0");
            }
            return defaultValue;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
