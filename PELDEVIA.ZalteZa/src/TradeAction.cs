/*
 * Data record for one trade action, holding its status, pricing and timing fields, plus nested
 * enums for trade type and option category. Ordering and equality both rely on tradeActionID
 * alone.
 */
using System;
using Model;

namespace PELDEVIA.ZalteZa
{
    public class TradeAction
    {
        /// <summary>
        /// Values expected in the status field.
        /// </summary>
        public static readonly string OPENED = "Opened";
        public static readonly string CLOSED = "Closed";
        public static readonly string SOLD = "Sold";

        public int tradeActionID;
        public int optionInstanceID;
        public int assetID;
        public string assetName;
        public string status;
        public string tradingStrike;
        public string additionalStrike;
        public TradeActionType tradingType;
        public DateTime tradingTime;
        public DateTime expirationTime;
        public double moneyInvestment;
        public double returnRate;
        public EMPExpirationType  expirationType;
        public double protectionRate;
        public double traderIncome;
        public string strike;
        public bool canSell;
        public double sellPrice;
        public string optionDuration;
        public OptionCategory optionCategory;
        /// <summary>
        /// Nullable, as are lotAmount and lotPremium, so these three can hold no value.
        /// </summary>
        public int? subOptionInstanceID;
        public string marketRate;
        public int? lotAmount;
        public double? lotPremium;


        /// <summary>
        /// Unknown is zero, which is what an unset tradingType field holds.
        /// </summary>
        public enum TradeActionType
        {
            Unknown = 0,
            Put = 1,
            Call = 2,
            OneTouchAbove = 3,
            OneTouchBelow = 4,
            Range = 5,
            FixedPayoutPut = 6,
            FixedPayoutCall = 7,
            FixedStrikePut = 8,
            FixedStrikeCall = 9
        }

        public enum OptionCategory
        {
            /// <summary>
            /// All uses -1, apart from the positive category codes.
            /// </summary>
            All = -1,
            ChangingStrike = 1,
            OneTouch = 2,
            RangeHighLow = 3,
            FixedPayoutHighLow = 4,
            CompositeHighLow = 5,
            CompositeTouch = 6,
            CompositeRange = 7,
            ChangingStrikeOOD = 8,
            OneTouchIntraDayOOD = 9,
            RangeHighLowOOD = 10,
            FixedPayoutHighLowODD = 11,
            CompositeHighLowOOD = 12,
            CompositeTouchOOD = 13,
            CompositeRangeOOD = 14,
            Rapid = 15
        }

        /// <summary>
        /// Orders by tradeActionID only. IDs 5 and 9 give -1, IDs 9 and 5 give 1, and equal IDs
        /// give 0.
        /// </summary>
        public int compareTo(TradeAction another)
        {
            if (tradeActionID == another.tradeActionID)
                return 0;

            return tradeActionID < another.tradeActionID ? -1 : 1;
        }

        /// <summary>
        /// Matches on tradeActionID only, and obj is cast directly to TradeAction. This method is
        /// separate from Object.Equals.
        /// </summary>
        public bool equals(object obj)
        {
            return ((TradeAction)obj).tradeActionID == tradeActionID ? true : false;
        }
    }
}
