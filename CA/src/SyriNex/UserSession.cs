/*
 * Snapshot of one login: an identification built from the response's session, provider and trader
 * IDs plus the entered user name, and account details such as currency and investment limits.
 */
#region

using Model;
using Model.Responses;

#endregion

namespace SyriNex
{
    public class UserSession
    {
        public UserIdentification UserIdentification { get; private set; }
        public UserDetails UserDetails { get; private set; }
        public bool IsDemo { get; private set; }

        public UserSession(string userName, LoginResponse loginResponse, bool isDemo)
        {
            // Set by ApplicationContext: true from StartDemoSession and false from
            // StartLiveSession.
            IsDemo = isDemo;
            UserIdentification = new UserIdentification(loginResponse.SessionID, loginResponse.ProviderId,
                loginResponse.TraderID, userName);
            // UserName comes from the argument, not the response; RemoteLogger reads it through
            // UserDetails for its log details.
            UserDetails = new UserDetails
                          {
                              CurrencySymbol = loginResponse.CurrencySymbol,
                              MaxInvestmentAmount = loginResponse.MaxInvestmentAmount,
                              MinInvestmentAmount = loginResponse.MinInvestmentAmount,
                              InvestmentIntervalAmount = loginResponse.InvestmentIntervalAmount,
                              TraderFirstName = loginResponse.TraderFirstName,
                              TraderLastName = loginResponse.TraderLastName,
                              UserName = userName,
                              CurrencyText = loginResponse.CurrencyText,
                              LotAmount = loginResponse.LotAmount
                          };
        }
    }
}
