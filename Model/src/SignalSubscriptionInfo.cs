/*
 * Subscription offer: name, a Days count, a decimal price and a subscribe URL.
 */
namespace Model
{
    public class SignalSubscriptionInfo
    {
        public string Name { get; set; }
        public int Days { get; set; }
        public decimal Price { get; set; }
        public string SubscribeUrl { get; set; }
    }
}
