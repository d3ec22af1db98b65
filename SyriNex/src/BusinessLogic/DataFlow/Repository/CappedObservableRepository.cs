using System.Collections.Generic;

namespace SyriNex.BusinessLogic.DataFlow.Repository
{
    /// <summary>
    /// A repository that drops its oldest items from the front once the count passes MaxItems.
    /// Index 0 is always the oldest entry.
    /// </summary>
    public class CappedObservableRepository<T> : ObservableRepository<T> where T : class
    {
        public int MaxItems { get; private set; }

        public CappedObservableRepository(int maxItems)
        {
            MaxItems = maxItems;
        }

        public override void Add(T item)
        {
            DoActionInDispatcherThread(delegate
            {
                Items.Add(item);
                RaiseOnItemAdded(item);
                FreeItems();
            }, false);
        }

        public override void Add(IEnumerable<T> items)
        {
            DoActionInDispatcherThread(delegate
            {
                // This adds the whole batch first and evicts afterwards. Subscribers see added
                // events for items that may be removed straight away in the same dispatcher call.
                foreach (var item in items)
                {
                    Items.Add(item);
                    RaiseOnItemAdded(item);
                }
                FreeItems();
            }, false);
        }

        protected virtual void FreeItems()
        {
            // After this call at most MaxItems items remain.
            while (Items.Count > MaxItems)
            {
                var removed = Items[0];
                Items.RemoveAt(0);
                RaiseOnItemRemoved(removed);
            }
        }
    }
}
