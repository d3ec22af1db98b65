/*
 * Empty result type for a logout call, with no fields.
 */
namespace TORDALOR.ZalteZa.Models
{
    public class LogoutResponse
    {
    }
}
