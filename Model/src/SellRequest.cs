/*
 * Pairs a UserIdentification with SellProperties as the two parts of one sell request.
 */
namespace Model
{
    public class SellRequest
    {
        public UserIdentification UserData { get; set; }
        public SellProperties SellData { get; set; }
    }
}
