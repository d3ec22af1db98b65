using System;
using System.Globalization;
using System.Windows.Data;

using Model;
using Model.ClientModels;

namespace SyriNex.Converters
{
    public class NhlBuyAllowedConverter : IMultiValueConverter
    {
        /// <summary>
        /// The buy button needs a model, a parsed non-busy flag, a positive quantity, an Opened status
        /// and one side selected.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length < 4)
            {
                return false;
            }
            var soiModel = values[0] as SoiModel;
            if (soiModel == null)
            {
                return false;
            }
            bool isBusy;
            if (!bool.TryParse(values[1].ToString(), out isBusy) || isBusy)
            {
                return false;
            }
            int quantity;
            if (!int.TryParse(values[2].ToString(), out quantity) || quantity <= 0)
            {
                return false;
            }
            // A status that is missing or of another type counts as not Opened.
            var tradeStatus = values[3] as EOptionStatus?;
            if (!(tradeStatus != null && tradeStatus.Value == EOptionStatus.Opened))
            {
                return false;
            }
            return soiModel.HighSelected || soiModel.LowSelected;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
