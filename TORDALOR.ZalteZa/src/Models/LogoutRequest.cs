/*
 * Logout request that adds nothing to the inherited sessionID.
 */
namespace TORDALOR.ZalteZa.Models
{
    public class LogoutRequest : ClientRequestBase
    {
    }
}
