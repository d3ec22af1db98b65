/*
 * Request naming a provider and user, with SubscriptionToGet optional as a nullable Guid.
 */
using System;

namespace Model
{
    public class GetSignalSubscriptionRequest
    {
        public Guid ProviderID { get; set; }
        public string UserName { get; set; }
        public Guid? SubscriptionToGet { get; set; }
    }
}
