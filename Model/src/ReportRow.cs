/*
 * One row of a trade history report: identifiers and lot fields as strings, plus strikes, times,
 * status and income. Three members derive values instead of only storing them. The expiration time
 * follows CloseTime for fixed-duration trades. The upper and lower boundaries order TradingStrike
 * and AdditionalStrike and return them as invariant-culture strings, so the decimal separator is
 * always a dot.
 */
using System;
using System.Globalization;

namespace Model
{
    public class ReportRow
    {
        private DateTime optionInstanceExpirationTime;

        public string TradeActionID { get; set; }
        public string LotSize { get; set; }
        public string AssetName { get; set; }
        public string LotAmount { get; set; }
        public decimal TradingStrike { get; set; }
        public decimal AdditionalStrike { get; set; }
        public EMPTradeActionType TradeType { get; set; }
        public DateTime TradingTime { get; set; }
        public EMPTradeActionStatus Status { get; set; }
        public DateTime OptionInstanceExpirationTime
        {
            get
            {
                // For fixed-duration trades the close time is returned as the expiration, so a
                // value assigned through the setter is not seen by reads in that case.
                if (ExpirationType == EMPExpirationType.FixedDuration)
                {
                    return CloseTime;
                }

                return optionInstanceExpirationTime;
            }
            set
            {
                optionInstanceExpirationTime = value;
            }
        }
        public decimal? CloseStrike { get; set; }
        public decimal? MoneyInvestment { get; set; }
        public decimal MarketRate { get; set; }
        public decimal? TraderIncome { get; set; }
        public double Premium { get; set; }
        /// <summary>
        /// Passes TraderIncome through unchanged, and is null whenever it is null.
        /// </summary>
        public decimal? TraderRelativeIncome => TraderIncome == null ? default(decimal?) : TraderIncome.Value;
        public DateTime CloseTime { get; set; }
        public EMPExpirationType ExpirationType { get; set; }

        public string BoundaryAbove
        {
            get
            {
                // A positive AdditionalStrike above TradingStrike becomes the upper bound;
                // otherwise TradingStrike is used. For example, strikes 1.20 and 1.25 give "1.25",
                // while AdditionalStrike 0 gives "1.20".
                return AdditionalStrike > default(decimal) && AdditionalStrike > TradingStrike ? AdditionalStrike.ToString(CultureInfo.InvariantCulture) : TradingStrike.ToString(CultureInfo.InvariantCulture);
            }
        }

        public string BoundaryBelow
        {
            get
            {
                // Mirrors BoundaryAbove: a positive AdditionalStrike below TradingStrike becomes
                // the lower bound, so 1.20 and 1.15 give "1.15"; otherwise TradingStrike is used.
                return AdditionalStrike > default(decimal) && AdditionalStrike < TradingStrike ? AdditionalStrike.ToString(CultureInfo.InvariantCulture) : TradingStrike.ToString(CultureInfo.InvariantCulture);
            }
        }

        public decimal OptionInstanceExpirationValue { get; set; }
        public TimeSpan Duration { get; set; }
    }
}
