/*
 * Credentials and client details for a login; sessionID is still inherited from the base.
 */
namespace TORDALOR.ZalteZa.Models
{
    public class LoginRequest : ClientRequestBase
    {
        public string clientApplication {get; set;}
        public string operatorName {get; set;}
        public string password {get; set;}
        public string username {get; set;}
        public string version { get; set; }
    }
}
