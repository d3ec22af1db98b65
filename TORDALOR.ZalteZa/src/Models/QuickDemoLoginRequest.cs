/*
 * Demo login request with no credentials, only currency, operator and client details.
 */
namespace TORDALOR.ZalteZa.Models
{
    public class QuickDemoLoginRequest : ClientRequestBase
    {
        public string clientApplication { get; set; }
        public string currency { get; set; }
        public string operatorName { get; set; }
        public string version { get; set; }
    }
}
