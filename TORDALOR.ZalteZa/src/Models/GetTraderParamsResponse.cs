/*
 * Describes a trader's profile and trading limits: name and email, currency, language and operator
 * IDs, a suspension flag, minimum and maximum bounds for deposit, withdraw and investment, and the
 * settings of the purchase amount slider.
 */
namespace TORDALOR.ZalteZa.Models
{
    public class GetTraderParamsResponse
    {
        #region Properties

        public string CurrencyCode { get; set; }
        public int CurrencyID { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public bool IsSuspended { get; set; }
        public int LanguageID { get; set; }
        public string LastName { get; set; }
        /// <summary>
        /// LotSize is kept as a string, unlike the integer limits around it.
        /// </summary>
        public string LotSize { get; set; }
        public int MaxDeposit { get; set; }
        public int MaxInvestment { get; set; }
        public int MaxWithdraw { get; set; }
        public int MinDeposit { get; set; }
        public int MinInvestment { get; set; }
        public int MinWithdraw { get; set; }
        public int OperatorID { get; set; }
        public int PurchaseInvestmentDefaultValue { get; set; }
        public int PurchaseSliderInterval { get; set; }
        public int PurchaseSliderMaxValue { get; set; }
        public int PurchaseSliderMinValue { get; set; }
        /// <summary>
        /// The suggested amounts come as a single string, and this class does not parse it.
        /// </summary>
        public string PurchaseSuggestedAmounts { get; set; }

        #endregion
    }
}
