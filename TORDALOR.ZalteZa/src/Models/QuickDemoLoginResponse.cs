/*
 * Demo login result: session ID, trader ID and a user name.
 */
namespace TORDALOR.ZalteZa.Models
{
    public class QuickDemoLoginResponse
    {
        #region Properties

        public string sessionID { get; set; }
        public int traderID { get; set; }
        public string userName { get; set; }

        #endregion
    }
}
