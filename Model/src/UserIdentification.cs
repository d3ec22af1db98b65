/*
 * Session identity attached to buy, sell and report requests: provider, session, trader and user
 * name, all set by the single constructor.
 */
using System;

namespace Model
{
    public class UserIdentification
    {
        public Guid ProviderID { get; set; }
        public string SessionID { get; set; }
        public string TraderID { get; set; }
        public string UserName { get; set; }

        public UserIdentification(string sessionID, Guid pID, string traderID, string userName)
        {
            ProviderID = pID;
            SessionID = sessionID;
            TraderID = traderID;
            UserName = userName;
        }
    }
}
