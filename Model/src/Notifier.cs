/*
 * Base class that gives serializable subclasses a PropertyChanged event and an overridable,
 * null-guarded way to raise it by property name.
 */
using System;
using System.ComponentModel;

namespace Model
{
    [Serializable]
    public abstract class Notifier : INotifyPropertyChanged
    {
        /// <summary>
        /// Keeps the event's delegate field, and with it every subscriber, out of binary
        /// serialization.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
