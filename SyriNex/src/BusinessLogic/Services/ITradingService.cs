using System;
using System.Threading.Tasks;
using Model;

namespace SyriNex.BusinessLogic.Services
{
    /// <summary>
    /// Buying, selling and the signal subscriptions of the session's user; each call runs off the
    /// calling thread.
    /// </summary>
    public interface ITradingService
    {
        Task<BuyResponse> BuyAsync(TradeBoxBasic tradeBox, EInvestType investType, double amount);

        Task<BuyResponse> BuyAsync(TradeBoxBasic tradeBox, EInvestType investType, double amount, int soiId, int lotAmount);

        /// <summary>
        /// True when the trade action was sold.
        /// </summary>
        Task<bool> SellAsync(int tradeActionId, double price);

        Task<SignalSubscriptionResponse> LoadSignalSubscriptionsAsync();

        Task<SignalSubscriptionResponse> LoadSignalSubscriptionsAsync(Guid subscriptionId);
    }
}
