using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SyriNex.BusinessLogic.DataFlow.Repository
{
    public delegate void ItemAddedDelegate<T>(object source, T item);

    public delegate void ItemUpdatedDelegate<T>(object source, T item);

    public delegate void ItemRemovedDelegate<T>(object source, T item);

    public delegate void InitializedDelegate(object source, bool success);

    /// <summary>
    /// Items that bindings observe, changed on the UI thread, with an event for each change and
    /// one when the first load has succeeded or failed.
    /// </summary>
    public interface IObservableRepository<T>
    {
        event ItemAddedDelegate<T> OnItemAdded;
        event ItemUpdatedDelegate<T> OnItemUpdated;
        event ItemRemovedDelegate<T> OnItemRemoved;
        event InitializedDelegate OnInitialized;

        ObservableCollection<T> Items { get; }

        void Add(T item);

        void Add(IEnumerable<T> items);

        void Update(Predicate<T> filterAction, Action<T> updateAction);

        void Remove(Predicate<T> predicate);

        void Initialized(bool success);
    }
}
