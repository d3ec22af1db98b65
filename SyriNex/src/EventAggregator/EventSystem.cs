using System;
using System.Collections.Generic;
using System.Linq;

namespace EventAggregator
{
    /// <summary>
    /// A receiver of events of type TEvent.
    /// </summary>
    public interface ISubscriber<in TEvent>
    {
        void OnEventHandler(TEvent e);
    }

    /// <summary>
    /// Hands each published event to the subscribers of its type, on the publishing thread.
    /// </summary>
    public sealed class EventSystem
    {
        private static readonly EventSystem current = new EventSystem();

        private readonly Dictionary<Type, List<object>> subscribers = new Dictionary<Type, List<object>>();
        private readonly object syncObj = new object();

        private EventSystem()
        {
        }

        public static EventSystem Current
        {
            get { return current; }
        }

        /// <summary>
        /// Registers the subscriber for every event type T of the ISubscriber&lt;T&gt; it
        /// implements; registering it again changes nothing.
        /// </summary>
        public void SubsribeEvent(object subscriber)
        {
            var eventTypes = subscriber.GetType().GetInterfaces()
                .Where(x => x.IsGenericType && x.GetGenericTypeDefinition() == typeof(ISubscriber<>))
                .Select(x => x.GetGenericArguments()[0]);

            lock (syncObj)
            {
                foreach (var eventType in eventTypes)
                {
                    List<object> list;
                    if (!subscribers.TryGetValue(eventType, out list))
                    {
                        list = new List<object>();
                        subscribers.Add(eventType, list);
                    }

                    if (!list.Contains(subscriber))
                    {
                        list.Add(subscriber);
                    }
                }
            }
        }

        public void PublishEvent<TEvent>(TEvent e)
        {
            List<object> targets;
            lock (syncObj)
            {
                List<object> list;
                targets = subscribers.TryGetValue(typeof(TEvent), out list) ? list.ToList() : new List<object>();
            }

            foreach (ISubscriber<TEvent> subscriber in targets)
            {
                subscriber.OnEventHandler(e);
            }
        }
    }
}
