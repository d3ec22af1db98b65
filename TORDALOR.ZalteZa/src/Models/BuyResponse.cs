/*
 * Empty result type for a buy call, with no fields.
 */
namespace TORDALOR.ZalteZa.Models
{
    public class BuyResponse
    {

    }
}
