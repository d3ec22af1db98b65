/*
 * Turns a trade box into its expiry label: the clock time for fixed-expiration boxes, a compact
 * length such as "5Minutes" for fixed-duration boxes, or a status key for Cancelled, Suspended and
 * Unknown boxes. The status keys are returned as raw text here, and anything that is not a trade
 * box gives empty text.
 */
using Model;
using System;
using System.Globalization;
using System.Windows.Data;

namespace SyriNex
{
    public class ExpirationTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var tradeBox = value as TradeBoxBasic;
            return tradeBox != null ? FormatExpirationTime(tradeBox) : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Only FixedExpiration and FixedDuration boxes produce text; any other value yields empty.
        /// </summary>
        private static string FormatExpirationTime(TradeBoxBasic tradeBox)
        {
            if (tradeBox.DurationType == EDurationType.FixedExpiration)
            {
                switch (tradeBox.OptionStatus)
                {
                    case EOptionStatus.Cancelled:
                        return "EOptionStatus_Cancelled";
                    case EOptionStatus.Suspended:
                        return "EOptionStatus_Suspended";
                    case EOptionStatus.Unknown:
                        return "EOptionStatus_Unknown";
                    default:
                        // HH is the 24-hour clock, so 14:05 stays "14:05".
                        return tradeBox.ExpirationTime.ToString("HH:mm");
                }
            }
            // Both branches share the same three status keys; only the fallback text differs.
            if (tradeBox.DurationType == EDurationType.FixedDuration)
            {
                switch (tradeBox.OptionStatus)
                {
                    case EOptionStatus.Cancelled:
                        return "EOptionStatus_Cancelled";
                    case EOptionStatus.Suspended:
                        return "EOptionStatus_Suspended";
                    case EOptionStatus.Unknown:
                        return "EOptionStatus_Unknown";
                    default:
                        // FixedDuration boxes must have a FixedDuration, or reading Value throws.
                        return GetTimeSpanText(tradeBox.FixedDuration.Value);
                }
            }
            return string.Empty;
        }

        private static string GetTimeSpanText(TimeSpan timeSpan)
        {
            string spanText;
            // From one hour up, hours are used, and TotalHours is not truncated, so 90 minutes
            // gives "1.5Hours".
            if (timeSpan.TotalHours >= 1)
            {
                spanText = string.Format("{0}Hours", timeSpan.TotalHours);
            }
            else if (timeSpan.TotalMinutes >= 1 && (timeSpan.Seconds == 0 || timeSpan.TotalMinutes >= 3))
            {
                // Under an hour, minutes are used for whole minutes or for three minutes and more,
                // truncated: 3m30s gives "3Minutes", while 2m30s falls through to "150Seconds".
                spanText = string.Format("{0}Minutes", (int)timeSpan.TotalMinutes);
            }
            else if (timeSpan.TotalSeconds > 0)
            {
                spanText = string.Format("{0}Seconds", (int)timeSpan.TotalSeconds);
            }
            else
            {
                // Zero or negative lengths fall back to TimeSpan's own text, such as "00:00:00".
                spanText = timeSpan.ToString();
            }
            return spanText;
        }
    }
}
