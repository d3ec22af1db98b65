/*
 * Builds the localized label for a trade box from its expiry time or duration, any status text and
 * the payout. FormatText is public and static, so other code can build the same label without a
 * binding, and GetTimeSpanText fills in the duration part from localized hour, minute and second
 * templates.
 */
using Model;
using System;
using System.Globalization;
using System.Windows.Data;

using SyriNex.Utils;

namespace SyriNex
{
    public class TradeBoxTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var tradeBox = value as TradeBoxBasic;
            return tradeBox != null ? FormatText(tradeBox) : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Boxes of any other duration type start from empty text, so they can end up with only a
        /// payout part.
        /// </summary>
        public static string FormatText(TradeBoxBasic tradeBox)
        {
            var resultString = string.Empty;
            if (tradeBox.DurationType == EDurationType.FixedExpiration)
            {
                switch (tradeBox.OptionStatus)
                {
                    case EOptionStatus.Stopped:
                        // The Stopped and Closed templates take the short clock time as their
                        // argument.
                        resultString += string.Format(Utils.Localization.GetUIString("Stopped"), tradeBox.ExpirationTime.ToShortTimeString());
                        break;
                    case EOptionStatus.Closed:
                        resultString += string.Format(Utils.Localization.GetUIString("Closed"), tradeBox.ExpirationTime.ToShortTimeString());
                        break;
                    case EOptionStatus.Cancelled:
                        resultString = Utils.Localization.GetUIString("EOptionStatus_Cancelled");
                        break;
                    case EOptionStatus.Suspended:
                        resultString = Utils.Localization.GetUIString("EOptionStatus_Suspended");
                        break;
                    case EOptionStatus.Unknown:
                        resultString = Utils.Localization.GetUIString("EOptionStatus_Unknown");
                        break;
                    default:
                        // Any other status, such as Opened, shows just the 24-hour expiry time.
                        resultString += tradeBox.ExpirationTime.ToString("HH:mm");
                        break;
                }
            }
            else if (tradeBox.DurationType == EDurationType.FixedDuration)
            {
                // For FixedDuration boxes the status text is added after the duration, unless the
                // status replaces it entirely.
                resultString = GetTimeSpanText(tradeBox.FixedDuration.Value);
                // Statuses not listed here, such as Opened, leave the duration text unchanged.
                switch (tradeBox.OptionStatus)
                {
                    case EOptionStatus.Stopped:
                        // The templates get an empty argument here, since a duration has no clock
                        // time to show.
                        resultString += string.Format(Utils.Localization.GetUIString("Stopped"), string.Empty);
                        break;
                    case EOptionStatus.Closed:
                        resultString += string.Format(Utils.Localization.GetUIString("Closed"), string.Empty);
                        break;
                    case EOptionStatus.Cancelled:
                        resultString = Utils.Localization.GetUIString("EOptionStatus_Cancelled");
                        break;
                    case EOptionStatus.Suspended:
                        resultString = Utils.Localization.GetUIString("EOptionStatus_Suspended");
                        break;
                    case EOptionStatus.Unknown:
                        resultString = Utils.Localization.GetUIString("EOptionStatus_Unknown");
                        break;
                }
            }
            // The payout is skipped when the label is exactly one of the status texts. HighLow
            // always shows it, while NewHighLow shows it only for a positive payout.
            if (resultString != Utils.Localization.GetUIString("EOptionStatus_Cancelled") 
                & resultString != Utils.Localization.GetUIString("EOptionStatus_Suspended") 
                & resultString != Utils.Localization.GetUIString("EOptionStatus_Unknown") 
                & (tradeBox.TradeBoxType == ETradeBoxType.HighLow || (tradeBox.TradeBoxType == ETradeBoxType.NewHighLow && tradeBox.PercentagePayout > 0)))
            {
                // Both display modes read the same PercentagePayout; only the way it is written
                // differs.
                if (ApplicationContext.Current.Settings.PayoutDisplayMode == EPayoutDisplayMode.FixedPoint)
                {
                    // FixedPoint mode shows 1 plus the percentage over 100, e.g. 85 gives 1.85.
                    resultString = resultString + " - " + (1 + tradeBox.PercentagePayout / 100.0);
                }
                else
                {
                    // The other mode shows the raw percentage, e.g. 85 adds " - 85%" after the
                    // label.
                    resultString = resultString + " - " + tradeBox.PercentagePayout + "%";
                }
            }
            return resultString;
        }

        /// <summary>
        /// Picks one unit and fills the localized template for it with a truncated count.
        /// </summary>
        private static string GetTimeSpanText(TimeSpan timeSpan)
        {
            string spanText;
            if (timeSpan.TotalHours >= 1)
            {
                // From one hour up, hours are counted whole, so 90 minutes gives 1.
                spanText = string.Format(Utils.Localization.GetUIString("Hours"), (int)timeSpan.TotalHours);
            }
            else if (timeSpan.TotalMinutes >= 1 && (timeSpan.Seconds == 0 || timeSpan.TotalMinutes >= 3))
            {
                // Under an hour, minutes are used for whole minutes or for three minutes and more:
                // 3m30s gives 3, while 2m30s falls to the seconds branch as 150.
                spanText = string.Format(Utils.Localization.GetUIString("Minutes"), (int)timeSpan.TotalMinutes);
            }
            else if (timeSpan.TotalSeconds > 0)
            {
                spanText = string.Format(Utils.Localization.GetUIString("Seconds"), (int)timeSpan.TotalSeconds);
            }
            else
            {
                // Zero or negative lengths use TimeSpan's own text, which is not localized.
                spanText = timeSpan.ToString();
            }
            return spanText;
        }
    }
}
