/*
 * Holds items in an ObservableCollection and raises an event for each add, update, removal and
 * initialization. Every change runs on the WPF dispatcher thread: inline when already there,
 * otherwise posted at DataBind priority. Only the constructor waits for the dispatcher; other
 * calls from a background thread may return before the change is applied. Subclasses can override
 * the mutators and Raise methods.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace SyriNex.BusinessLogic.DataFlow.Repository
{
  /// <summary>
  /// Collection of observable instances of specified type
  /// </summary>
  public class ObservableRepository<T> : IObservableRepository<T> where T : class
  {
    public event ItemAddedDelegate<T> OnItemAdded;
    public event ItemUpdatedDelegate<T> OnItemUpdated;
    public event ItemRemovedDelegate<T> OnItemRemoved;
    public event InitializedDelegate OnInitialized;

    public bool IsInitialized { get; private set; }

    public ObservableCollection<T> Items { get; protected set; }

    public ObservableRepository()
    {
      // Synchronous so that Items exists when the constructor returns.
      DoActionInDispatcherThread(() => Items = new ObservableCollection<T>(), true);
    }

    public virtual void Add(T item)
    {
      DoActionInDispatcherThread(() =>
      {
        Items.Add(item);
        RaiseOnItemAdded(item);
      });
    }

    public virtual void Add(System.Collections.Generic.IEnumerable<T> items)
    {
      DoActionInDispatcherThread(() =>
      {
        foreach (var item in items)
        {
          Items.Add(item);
          RaiseOnItemAdded(item);
        }
      });
    }

    public virtual void Update(Predicate<T> filterAction, Action<T> updateAction)
    {
      DoActionInDispatcherThread(() =>
      {
        // Where is evaluated lazily while updateAction runs, so updateAction must not add to or
        // remove from Items.
        foreach (var item in Items.Where(x => filterAction.Invoke(x)))
        {
          updateAction.Invoke(item);
          RaiseOnItemUpdated(item);
        }
      });
    }

    public virtual void Remove(Predicate<T> predicate)
    {
      DoActionInDispatcherThread(() =>
      {
        // ToList takes the matches first, since removing from Items while enumerating it would
        // throw.
        var itemsToRemove = Items.Where(x => predicate.Invoke(x)).ToList();
        foreach (var item in itemsToRemove)
        {
          Items.Remove(item);
          RaiseOnItemRemoved(item);
        }
      });
    }

    public virtual void Initialized(bool success)
    {
      DoActionInDispatcherThread(() =>
      {
        // A false result also clears a previous true.
        IsInitialized = success;
        RaiseOnInitialized(success);
      });
    }

    protected void DoActionInDispatcherThread(Action action,bool synchronous=false)
    {
      // Without a current Application the action is skipped entirely, so Items stays null and no
      // events fire.
      if (System.Windows.Application.Current != null)
      {
        if (System.Windows.Application.Current.Dispatcher.CheckAccess())
        {
          action.Invoke();
        }
        else
        {
          if (synchronous)
          {
            General.Common.CommonServices.SafeInvoke(System.Windows.Application.Current.Dispatcher, System.Windows.Threading.DispatcherPriority.DataBind, action);  
          }
          else
          {
            General.Common.CommonServices.BeginSafeInvoke(System.Windows.Application.Current.Dispatcher, System.Windows.Threading.DispatcherPriority.DataBind, action);  
          }
          
        }
      }
    }

    protected virtual void RaiseOnItemAdded(T item)
    {
      if (OnItemAdded != null) OnItemAdded.Invoke(this, item);
    }

    protected virtual void RaiseOnItemUpdated(T item)
    {
      if (OnItemUpdated != null) OnItemUpdated.Invoke(this, item);
    }

    protected virtual void RaiseOnItemRemoved(T item)
    {
      if (OnItemRemoved != null) OnItemRemoved.Invoke(this, item);
    }

    protected virtual void RaiseOnInitialized(bool success)
    {
      if (OnInitialized != null) OnInitialized.Invoke(this, success);
    }
  }
}
