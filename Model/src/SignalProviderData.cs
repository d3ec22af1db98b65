/*
 * Three plain types: a user's subscription with creation and expiration dates and its provider, a
 * notice that carries a changed subscription's id, and a provider with string Configs and Maps
 * dictionaries.
 */
using System;
using System.Collections.Generic;

namespace Model
{
    public class UserSignalSubscriptionData
    {
        public string UserName { get; set; }
        public Guid SubscriptionId { get; set; }
        public Guid ProviderId { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime ExpirationDate { get; set; }
        public SignalProviderData SignalProvider { get; set; }
    }

    public class SignalSubscriptionChanged
    {
        public Guid ChangedSubscriptionId { get; set; }
    }

    public class SignalProviderData
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// The class creates neither dictionary, so Configs and Maps stay null until assigned.
        /// </summary>
        public IDictionary<string, string> Configs { get; set; }
        public IDictionary<string, string> Maps { get; set; }
    }
}
