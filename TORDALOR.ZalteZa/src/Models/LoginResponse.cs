/*
 * Login result: a session ID and the trader's ID.
 */
namespace TORDALOR.ZalteZa.Models
{
    public class LoginResponse
    {
        #region Properties

        public string sessionID { get; set; }
        public int traderID { get; set; }

        #endregion
    }
}
