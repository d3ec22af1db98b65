/*
 * Request carrying a provider id, a username and a currency string.
 */
using System;

namespace Model
{
    public class MarketingRequest
    {
        public Guid ProviderID { get; set; }
        public string Username { get; set; }

        public string Currency { get; set; }

    }
}
