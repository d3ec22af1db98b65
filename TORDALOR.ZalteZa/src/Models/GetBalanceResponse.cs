/*
 * Holds a balance reply: plain and bonus balances, an array of per-bonus trade volume progress,
 * and one cashback block of limits and missing amounts.
 */
namespace TORDALOR.ZalteZa.Models
{
    public class GetBalanceResponse
    {
        /// <summary>
        /// One entry per bonus; each pairs a bonus amount with the trade volume achieved so far and
        /// the volume required.
        /// </summary>
        public BonusData[] bonusInfo
        {
            get;
            set;
        }

        public CashbackData Cashback
        {
            get;
            set;
        }

        public decimal balance { get; set; }

        public decimal bonusBalance { get; set; }
    }

    public class BonusData
    {
        // Methods 
        public BonusData()
        {
        }

        // Properties
        public decimal BonusAmount { get; set; }
        public decimal TradeVolumeAchived { get; set; }
        public decimal TradeVolumeRequired { get; set; }
    }

    /// <summary>
    /// Cashback figures for the max and pending balances, each with a minimum limit, a value
    /// without limitations and a missing amount measured against that limit.
    /// </summary>
    public class CashbackData
    {
        // Methods
        public CashbackData()
        {
        }

        // Properties
        public decimal MaxBalance { get; set; }
        public decimal MaxBalanceMinLimit { get; set; }
        public decimal MaxBalanceWithoutLimitations { get; set; }
        public decimal MissingAmountFromMaxBalanceMinLimit { get; set; }
        public decimal MissingAmountFromPendingMinLimit { get; set; }
        public decimal PendingBalance { get; set; }
        public decimal PendingBalanceMinLimit { get; set; }
        public decimal PendingBalanceWithoutLimitations { get; set; }
    }
}
