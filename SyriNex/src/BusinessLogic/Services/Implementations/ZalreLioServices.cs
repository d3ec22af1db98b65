/*
 * Implements ITradingService. Each call builds its request from ApplicationContext.Current on the
 * calling thread, then runs the connector call on a Task.Factory task. Buying and selling resolve
 * the default IServicesConnector, and signal subscriptions resolve the one registered as
 * "SyriNex". Session values are captured before the task starts, while the connector itself is
 * resolved only when the task runs.
 */
namespace SyriNex.BusinessLogic.Services.Implementations
{
    using System;
    using System.Globalization;
    using System.Threading.Tasks;

    using CA.Framework;

    using Model;

    using TORDALOR.ZalteZa;

    /// <summary>
    /// Buys and sells for the session's user through the current connector, and loads the user's
    /// signal subscriptions from the program's own server (the "SyriNex" connector).
    /// </summary>
    public sealed class ZalreLioServices : ITradingService
    {
        public Task<BuyResponse> BuyAsync(TradeBoxBasic tradeBox, EInvestType investType, double amount)
        {
            // Built before the task starts, so errors in reading the session or the trade box
            // throw from BuyAsync itself; connector errors fault the returned task instead.
            var buyProperties = CreateBuyProperties(tradeBox, investType, amount);
            return Task.Factory.StartNew(() => IoC.Resolve<IServicesConnector>().Buy(buyProperties));
        }

        /// <summary>
        /// Buys lotAmount lots of the sub-option soiId.
        /// </summary>
        public Task<BuyResponse> BuyAsync(TradeBoxBasic tradeBox, EInvestType investType, double amount, int soiId, int lotAmount)
        {
            var buyProperties = CreateBuyProperties(tradeBox, investType, amount);
            // Set after CreateBuyProperties, so the strike logic is the same as for a plain buy.
            buyProperties.SuboptionId = soiId;
            buyProperties.LotAmount = lotAmount;
            return Task.Factory.StartNew(() => IoC.Resolve<IServicesConnector>().Buy(buyProperties));
        }

        public Task<bool> SellAsync(int tradeActionId, double price)
        {
            var sellProperties = new SellProperties
            {
                User = ApplicationContext.Current.Session.UserIdentification,
                TradeActionID = tradeActionId,
                SellPrice = price
            };

            // Only ErrorCode 0 gives true; any other code becomes false and the code itself is
            // discarded.
            return Task.Factory.StartNew(() => IoC.Resolve<IServicesConnector>().Sell(sellProperties).ErrorCode == 0);
        }

        public Task<SignalSubscriptionResponse> LoadSignalSubscriptionsAsync()
        {
            // A null id leaves SubscriptionToGet empty, so the request is not limited to one
            // subscription.
            return LoadSignalSubscriptions(null);
        }

        /// <summary>
        /// Loads only the given subscription.
        /// </summary>
        public Task<SignalSubscriptionResponse> LoadSignalSubscriptionsAsync(Guid subscriptionId)
        {
            return LoadSignalSubscriptions(subscriptionId);
        }

        private static Task<SignalSubscriptionResponse> LoadSignalSubscriptions(Guid? subscriptionId)
        {
            var request = new GetSignalSubscriptionRequest
            {
                ProviderID = ApplicationContext.Current.Settings.OperatorId,
                UserName = ApplicationContext.Current.Session.UserDetails.UserName,
                SubscriptionToGet = subscriptionId
            };

            return Task.Factory.StartNew(() => IoC.Resolve<IServicesConnector>("SyriNex").GetUserSignalSubscriptions(request));
        }

        /// <summary>
        /// The buy of the trade box at its current strike; a range is bought between its two
        /// boundaries. The option type is the provider's family of the box's type.
        /// </summary>
        private static BuyProperties CreateBuyProperties(TradeBoxBasic tradeBox, EInvestType investType, double amount)
        {
            // The double amount is cast to decimal, which throws OverflowException for values
            // outside the decimal range.
            var buyProperties = new BuyProperties
            {
                User = ApplicationContext.Current.Session.UserIdentification,
                OptionID = tradeBox.OptionInstanceID,
                InvestType = investType,
                Amount = (decimal)amount,
                OptionType = (int)GetOptionType(tradeBox.TradeBoxType),
                Strike = ParseStrike(tradeBox.Strike),
                LotSize = ApplicationContext.Current.Session.UserDetails.LotAmount
            };

            // Example: BoundaryBelow "1.2500" and BoundaryAbove "1.2600" give Strike 1.25 and
            // AdditionalStrike 1.26, replacing the value parsed from tradeBox.Strike.
            if (tradeBox.TradeBoxType == ETradeBoxType.RangeHighLow)
            {
                buyProperties.Strike = ParseStrike(tradeBox.BoundaryBelow);
                buyProperties.AdditionalStrike = ParseStrike(tradeBox.BoundaryAbove);
            }

            return buyProperties;
        }

        private static EMPOptionType GetOptionType(ETradeBoxType tradeBoxType)
        {
            // Types not listed here, including any added later, are sent as Regular.
            switch (tradeBoxType)
            {
                case ETradeBoxType.OneTouch:
                    return EMPOptionType.Multiple;
                case ETradeBoxType.RangeHighLow:
                    return EMPOptionType.Perpetual;
                case ETradeBoxType.Spread:
                case ETradeBoxType.SpreadOOD:
                    return EMPOptionType.Life;
                default:
                    return EMPOptionType.Regular;
            }
        }

        private static decimal ParseStrike(string strike)
        {
            decimal value;
            // Invariant culture, so "1.2345" parses as 1.2345 on any machine; null, empty or
            // non-numeric text gives 0 rather than an error.
            return decimal.TryParse(strike, NumberStyles.Number, CultureInfo.InvariantCulture, out value) ? value : 0;
        }
    }
}
