/*
 * Describes a signal provider with its subscription offers and current subscription state. Id,
 * Name and Subscriptions are plain auto-properties. The expiration date, subscription flag and
 * expiring flag store into backing fields and then raise PropertyChanged with their own names, so
 * bound views refresh when any of those three change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Model
{
    public class SignalProviderModel : INotifyPropertyChanged
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public IList<SignalSubscriptionModel> Subscriptions { get; set; }

        /// <summary>
        /// Null means no expiration date is set, and the field starts as null.
        /// </summary>
        private DateTime? subscriptionExpirationDate = null;
        public DateTime? SubscriptionExpirationDate 
        { 
            get
            {
                return subscriptionExpirationDate;
            } 
            set
            {
                // The field is written before the event is raised, so handlers that read the
                // property see the new value, and the event fires even when the value is
                // unchanged.
                subscriptionExpirationDate = value;
                // The string must match the property name exactly for bindings to pick up the
                // change.
                NotifyPropertyChanged("SubscriptionExpirationDate");
            }
        }

        private bool hasSubscription = false;
        public bool HasSubscription
        {
            get
            {
                return hasSubscription;
            }
            set
            {
                hasSubscription = value;
                NotifyPropertyChanged("HasSubscription");
            }
        }

        private bool isExpiring = false;
        public bool IsExpiring
        {
            get
            {
                return isExpiring;
            }
            set
            {
                isExpiring = value;
                NotifyPropertyChanged("IsExpiring");
            }
        }


        public event PropertyChangedEventHandler PropertyChanged = null;

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
