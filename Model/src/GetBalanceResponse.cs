/*
 * Balance reply that carries the cash and bonus balances on top of ResponseData's error code and
 * message.
 */
namespace Model
{
    public class GetBalanceResponse : ResponseData
    {
        public decimal Balance { get; set; }
        public decimal BonusBalance { get; set; }

        /// <summary>
        /// Builds a new instance on each read, with both balances and the error code set to -1 as a
        /// failure marker.
        /// </summary>
        public static GetBalanceResponse GeneralError
        {
            get { return new GetBalanceResponse(-1, -1, -1, "General Error"); }
        }

        /// <summary>
        /// Success shape with code zero and an empty message; both balances stay at the decimal
        /// default of zero.
        /// </summary>
        public GetBalanceResponse()
            : base(0, string.Empty)
        {
        }

        public GetBalanceResponse(decimal balance, decimal bonusBalance)
            : base(0, string.Empty)
        {
            Balance = balance;
            BonusBalance = bonusBalance;
        }

        public GetBalanceResponse(decimal balance, decimal bonusBalance, int errCode, string errMessage)
            : base(errCode, errMessage)
        {
            Balance = balance;
            BonusBalance = bonusBalance;
        }
    }
}
