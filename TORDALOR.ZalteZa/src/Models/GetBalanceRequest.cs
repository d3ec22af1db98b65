/*
 * Asks for a session's balance; returnWithBonus may be left null.
 */
namespace TORDALOR.ZalteZa.Models
{
    public class GetBalanceRequest : ClientRequestBase
    {
        public bool? returnWithBonus { get; set; }
    }
}
