/*
 * Pairs a UserIdentification with BuyProperties as the two parts of one buy request.
 */
namespace Model
{
    public class BuyRequest
    {
        public UserIdentification UserData { get; set; }
        public BuyProperties BuyData { get; set; }
    }
}
