/*
 * Asks for a trader's parameters using only the inherited sessionID.
 */
namespace TORDALOR.ZalteZa.Models
{
    public class GetTraderParamsRequest : ClientRequestBase
    {
    }
}
