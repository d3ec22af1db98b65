/*
 * Provider id and name with a list of SignalSubscriptionInfo entries, which is null until
 * assigned.
 */
using System;
using System.Collections.Generic;

namespace Model
{
    public class SignalProviderInfo
    {
        public Guid Id { get; set; }
        public string Name { get; set; }

        public IList<SignalSubscriptionInfo> Subscriptions { get; set; }
    }
}
