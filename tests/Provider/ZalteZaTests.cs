/*
 * Drives the ZalteZa provider end to end against a BackendServer. The constructor starts the
 * server and builds the provider from the configs it serves, and Dispose stops the server. Small
 * helpers log in, pick a buyable instance, buy and read the balance. Every test pairs a success
 * with a refusal and checks the error codes and the balance that results. xUnit builds a new
 * instance for each test, so no sessions, trades or balances carry over between tests.
 */
using System;
using System.Linq;
using Model;
using Model.Requests;
using Model.Responses;
using SyriNex.Backend;
using TORDALOR.ZalteZa;
using Xunit;

namespace SyriNex.Tests.Provider
{
    /// <summary>
    /// The provider client against the stand-in back end, joined as the program joins them: the
    /// operator configs come from User/GetOperatorConfigs and the provider is built from them. Each
    /// test gets a fresh back end on a free loopback port, holding the accounts of backend.json
    /// ("trader" has 2500 USD).
    /// </summary>
    public sealed class ZalteZaTests : IDisposable
    {
        /// <summary>
        /// Tests reach into the server's Desk.Board to find listed instances, so the expected
        /// option IDs and asset names come from the same server the provider calls.
        /// </summary>
        private readonly BackendServer server;
        private readonly ZalteZa provider;

        public ZalteZaTests()
        {
            server = TestBackend.Start();
            // The server must already be listening here, because the provider is built from the
            // configs fetched from it over HTTP.
            provider = new ZalteZa(TestBackend.OperatorConfigs(server));
        }

        public void Dispose()
        {
            // xUnit calls Dispose after each test, so every test's server is stopped before the
            // next one starts its own.
            server.Stop();
        }

        private UserIdentification LogIn()
        {
            var login = provider.Login(new LoginData(Guid.Empty, "trader", "trader123", "1.0"));
            // Builds the identity the other provider calls take from the login's SessionID and
            // TraderID, with the username fixed to the one just logged in.
            return new UserIdentification(login.SessionID, Guid.Empty, login.TraderID, "trader");
        }

        /// <summary>
        /// A high-low instance the back end lists now, open for buying for a minute at least.
        /// </summary>
        private OfferedOption Open()
        {
            // Keeps only HighLow instances whose StopTime is more than a minute away, so a buy
            // made during the test still falls inside the window. First throws if no such instance
            // is listed.
            return server.Desk.Board.Listed(DateTime.UtcNow).First(o => o.OptionType == OptionBoard.HighLow && o.StopTime > DateTime.UtcNow.AddMinutes(1));
        }

        private BuyResponse Buy(UserIdentification user, decimal amount, EInvestType investType = EInvestType.Up, int? optionID = null)
        {
            // A null optionID falls back to Open(), while tests pass explicit IDs for unknown or
            // stopped instances. The fixed strike 1.2345 is what the report test later reads back
            // as TradingStrike.
            return provider.Buy(new BuyProperties { User = user, OptionID = optionID ?? Open().ID, OptionType = (int)EMPOptionType.Regular, InvestType = investType, Amount = amount, Strike = 1.2345m });
        }

        private decimal Balance(UserIdentification user)
        {
            return provider.GetBalance(user).Balance;
        }

        [Fact]
        public void LoginOpensASessionWithTheTradersParamsAndAWrongPasswordIsRefused()
        {
            var login = provider.Login(new LoginData(Guid.Empty, "trader", "trader123", "1.0"));
            // A wrong password is expected to come back as AccountNotFound, the same code as an
            // unknown account, and to carry no session.
            var refused = provider.Login(new LoginData(Guid.Empty, "trader", "wrong", "1.0"));

            Assert.Equal(0, login.ErrorCode);
            Assert.False(string.IsNullOrEmpty(login.SessionID));
            Assert.Equal("Tess", login.TraderFirstName);
            Assert.Equal("USD", login.CurrencyText);
            Assert.Equal(10, login.LotAmount);
            Assert.Equal(5000, login.MaxInvestmentAmount);
            // The balance is read through a fresh identity built from this login, which also
            // proves that the returned session and trader ID are usable.
            Assert.Equal(2500m, Balance(new UserIdentification(login.SessionID, Guid.Empty, login.TraderID, "trader")));
            Assert.Equal((int)EErrorLogin.AccountNotFound, refused.ErrorCode);
            Assert.Null(refused.SessionID);
        }

        [Fact]
        public void QuickDemoLoginOpensADemoSession()
        {
            var login = provider.QuickDemoLogin();

            Assert.Equal(0, login.ErrorCode);
            Assert.Equal("USD", login.CurrencyText);
            // The demo session is expected to start at 10000, not at the trader's 2500.
            Assert.Equal(10000m, Balance(new UserIdentification(login.SessionID, Guid.Empty, login.TraderID, "demo")));
        }

        [Fact]
        public void BalanceIsTheAccountsAndAnUnknownSessionGetsNone()
        {
            var balance = provider.GetBalance(LogIn());
            // "nope" matches no session, so this call should fail with ErrorCode -1 rather than
            // return a balance.
            var unknown = provider.GetBalance(new UserIdentification("nope", Guid.Empty, "0", "trader"));

            Assert.Equal(0, balance.ErrorCode);
            Assert.Equal(2500m, balance.Balance);
            Assert.Equal(-1, unknown.ErrorCode);
        }

        [Fact]
        public void BuyTakesTheAmountFromTheBalanceAndMoreThanTheBalanceIsRefused()
        {
            var user = LogIn();

            var bought = Buy(user, 100);
            // After the first buy 2400 is left, so asking for 3000 is refused as NotEnoughMoney.
            // The closing assert of 2400 shows that the refusal took nothing.
            var tooMuch = Buy(user, 3000);

            Assert.Equal(0, bought.ErrorCode);
            Assert.True(bought.TradeActionID > 0);
            Assert.Equal((int)EErrorBuy.NotEnoughMoney, tooMuch.ErrorCode);
            Assert.Equal(2400m, Balance(user));
        }

        [Fact]
        public void BuyNamesAListedInstanceOpenForBuying()
        {
            var user = LogIn();
            // Takes the first instance listed twenty minutes ago and relies on it being closed for
            // buying by now.
            var stopped = server.Desk.Board.Listed(DateTime.UtcNow.AddMinutes(-20)).First();

            // 100000 is not the ID of any listed instance. Both refusals must leave the full 2500
            // untouched.
            Assert.Equal((int)EErrorBuy.InvalidOptionInstance, Buy(user, 100, optionID: 100000).ErrorCode);
            Assert.Equal((int)EErrorBuy.TradingNotAllowed, Buy(user, 100, optionID: stopped.ID).ErrorCode);
            Assert.Equal(2500m, Balance(user));
        }

        [Fact]
        public void ReportListsTheSessionsTradesNewestFirst()
        {
            var user = LogIn();
            var option = Open();
            var first = Buy(user, 100, optionID: option.ID);
            // The second buy goes through Open() again with Down, which the report must show as a
            // Put, while the first buy's Up shows as a Call.
            var second = Buy(user, 50, EInvestType.Down);

            var report = provider.GetReport(new ReportProperties { User = user });

            Assert.Equal(0, report.ErrorCode);
            // Report rows carry TradeActionID as a string, so the buy responses' numeric IDs are
            // converted before comparing. The expected order is second then first, which is newest
            // first.
            Assert.Equal(new[] { second.TradeActionID.ToString(), first.TradeActionID.ToString() }, report.Rows.Select(r => r.TradeActionID));
            var row = report.Rows.Single(r => r.TradeActionID == first.TradeActionID.ToString());
            Assert.Equal(option.AssetName, row.AssetName);
            Assert.Equal(EMPTradeActionType.Call, row.TradeType);
            Assert.Equal(EMPTradeActionStatus.Opened, row.Status);
            Assert.Equal(100m, row.MoneyInvestment);
            Assert.Equal(1.2345m, row.TradingStrike);
            Assert.Equal(EMPTradeActionType.Put, report.Rows.Single(r => r.TradeActionID == second.TradeActionID.ToString()).TradeType);
            // 2500 - 100 - 50 = 2350, so both buys were charged and nothing has settled yet.
            Assert.Equal(2350m, Balance(user));
        }

        [Fact]
        public void CancellingInsideTheWindowPaysBackTheAmountLessTheToldFee()
        {
            var user = LogIn();
            var trade = Buy(user, 100).TradeActionID;

            var info = provider.GetTradeActionCancelationInformation(new GetTradeActionCancelationInformationRequest { tradeActionID = trade, sessionID = user.SessionID });
            // The fee passed must equal the one GetTradeActionCancelationInformation reported.
            // Passing 1 instead of 10 is refused and must not cancel the trade.
            var wrongFee = provider.CancelTradeAction(new CancelTradeActionRequest { tradeActionID = trade, cancellationFee = 1, sessionID = user.SessionID });
            var cancelled = provider.CancelTradeAction(new CancelTradeActionRequest { tradeActionID = trade, cancellationFee = info.CancellationFee, sessionID = user.SessionID });
            // Cancelling the same trade a second time is expected to fail as
            // TradeActionNotCancellable.
            var again = provider.CancelTradeAction(new CancelTradeActionRequest { tradeActionID = trade, cancellationFee = info.CancellationFee, sessionID = user.SessionID });

            Assert.True(info.IsCancellable);
            Assert.Equal(10m, info.CancellationFee);
            Assert.Equal((int)ECancelTradeActionError.UnExpectedCancellationFee, wrongFee.ErrorCode);
            Assert.Equal(0, cancelled.ErrorCode);
            Assert.Equal((int)ECancelTradeActionError.TradeActionNotCancellable, again.ErrorCode);
            Assert.False(provider.GetTradeActionCancelationInformation(new GetTradeActionCancelationInformationRequest { tradeActionID = trade, sessionID = user.SessionID }).IsCancellable);
            // 2500 - 100 + (100 - 10) = 2490, so the stake came back less the 10 fee.
            Assert.Equal(2490m, Balance(user));
        }

        [Fact]
        public void SellingSettlesTheTradeAtTheSellPriceOnce()
        {
            var user = LogIn();
            var trade = Buy(user, 100).TradeActionID;

            var sold = provider.Sell(new SellProperties { User = user, TradeActionID = trade, SellPrice = 150 });
            // A second sell of the settled trade is expected to fail with -1.
            var again = provider.Sell(new SellProperties { User = user, TradeActionID = trade, SellPrice = 150 });

            Assert.Equal(0, sold.ErrorCode);
            Assert.Equal(-1, again.ErrorCode);
            var row = provider.GetReport(new ReportProperties { User = user }).Rows.Single();
            Assert.Equal(EMPTradeActionStatus.Sold, row.Status);
            // Income is the sell price minus the stake: 150 - 100 = 50. The balance becomes 2500 -
            // 100 + 150 = 2550.
            Assert.Equal(50m, row.TraderIncome);
            Assert.Equal(2550m, Balance(user));
        }

        [Fact]
        public void LogoutEndsTheSession()
        {
            var user = LogIn();

            var logout = provider.Logout(user);

            Assert.Equal(0, logout.ErrorCode);
            Assert.Equal(-1, provider.GetBalance(user).ErrorCode);
            // After logout the old session is refused for both balance and buy, and the buy fails
            // as AutInvalidSessionID.
            Assert.Equal((int)EErrorBuy.AutInvalidSessionID, Buy(user, 100).ErrorCode);
            // A new login still sees 2500 because the buy after logout was refused.
            Assert.Equal(2500m, Balance(LogIn()));
        }

        [Fact]
        public void TokenIsTheSessionsAndAnEndedSessionGetsAnError()
        {
            var user = LogIn();

            var token = provider.GetToken(new GetTokenRequest { sessionID = user.SessionID });
            provider.Logout(user);
            var ended = provider.GetToken(new GetTokenRequest { sessionID = user.SessionID });

            Assert.Equal(0, token.ErrorCode);
            Assert.False(string.IsNullOrEmpty(token.token));
            Assert.Equal(-1, ended.ErrorCode);
            // The ended session's ErrorMessage is expected to be the text "AutInvalidSessionID",
            // not a free-form message.
            Assert.Equal("AutInvalidSessionID", ended.ErrorMessage);
        }

        [Fact]
        public void OperatorSiteIsActiveOnlyForTheConfiguredOperator()
        {
            Assert.True(provider.GetOperatorSiteState(new GetOperatorSiteStateRequest { operatorName = "SyriNex" }).isActive);
            // Only the name "SyriNex" is expected to report an active site.
            Assert.False(provider.GetOperatorSiteState(new GetOperatorSiteStateRequest { operatorName = "Other" }).isActive);
        }

        [Fact]
        public void MarketingInfoCountsTheTradersVolume()
        {
            Buy(LogIn(), 100);

            var vip = provider.GetMarketingInfo(new MarketingRequest { Username = "trader", Currency = "USD" });

            Assert.Equal(0, vip.ErrorCode);
            Assert.Equal("Bronze", vip.VipStatus);
            // One buy of 100 is expected to give 100 points, both current and total, at the Bronze
            // level.
            Assert.Equal(100, vip.VipPoints);
            Assert.Equal(100, vip.VipTotalPoints);
        }
    }
}
