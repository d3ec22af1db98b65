using Model;

namespace SyriNex.Controls
{
    /// <summary>
    /// Raised when the user picks a side: the strike it is bought at and whether it is the call.
    /// </summary>
    public delegate void OptionSelectedHandler(object sender, double strike, bool isCall);

    /// <summary>
    /// The invest control beside a graph's chart (HighLowControl, SpreadControl or
    /// NewHighLowControl): the user picks a side and an amount for the graph's trade box and asks
    /// to buy; the graph buys and hands the outcome back through FinishInvest.
    /// </summary>
    public interface IOptionInvestControl
    {
        event OptionSelectedHandler OnOptionSelected;

        /// <summary>
        /// The trade box bought; null while the graph shows none.
        /// </summary>
        TradeBoxBasic TradeBox { set; }

        /// <summary>
        /// Forgets the side, the message and a buy still waiting for its outcome.
        /// </summary>
        void ClearData();

        /// <summary>
        /// The session's smallest and largest amount and the step between amounts.
        /// </summary>
        void SetInvestmentValues(int minInvestmentValue, int maxInvestmentValue, int investInterval);

        /// <summary>
        /// The outcome of the buy the control asked for, with the message to show.
        /// </summary>
        void FinishInvest(bool isSuccess, string message);
    }
}
