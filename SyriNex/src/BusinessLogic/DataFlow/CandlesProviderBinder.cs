/*
 * Shares candle repositories and their providers among requesters, keyed by option instance and
 * candle width. Bind first drops the requester's previous usage, then either joins an existing
 * provider for the same instance and width or creates a new repository and provider through the
 * factory registered for that width. A provider lives in providerUsages while its requester list
 * is non-empty; when the last requester leaves, the entry is removed and the provider's stop is
 * queued on the same per-instance queue as its start. InitializeSettings must run before Bind,
 * because Bind indexes factories by width. A failed repository initialization removes the entry
 * and raises BindFailed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using CA.Framework.Trading;
using Model;
using SyriNex.BusinessLogic.DataFlow.DataProvider;
using SyriNex.BusinessLogic.DataFlow.Factory;
using SyriNex.BusinessLogic.DataFlow.Repository;

namespace SyriNex.BusinessLogic.DataFlow
{
  public class CandlesProviderBinder
  {
    private readonly IClientUpdaterProviderServices clientUpdaterProvider;
    /// <summary>
    /// Each live provider mapped to the requesters using it; since Bind removes a requester before
    /// adding it again, a requester sits in at most one list.
    /// </summary>
    private readonly IDictionary<CandlesDataProvider, List<object>> providerUsages = new Dictionary<CandlesDataProvider, List<object>>();
    /// <summary>
    /// One factory per candle width; Dictionary.Add throws on a repeated width, so repeating a
    /// width, even across two InitializeSettings calls, fails.
    /// </summary>
    private readonly IDictionary<int, IDataFactory<Candle>> factories = new Dictionary<int, IDataFactory<Candle>>();
    /// <summary>
    /// Orders start and stop tasks per option instance so a stop never overtakes a pending start
    /// for the same instance.
    /// </summary>
    private readonly OptionInstanceTasksQueue tasksQueue = new OptionInstanceTasksQueue();

    public CandlesProviderBinder(IClientUpdaterProviderServices updaterProvider)
    {
      clientUpdaterProvider = updaterProvider;
    }

    public void InitializeSettings(IEnumerable<int> candleWidths, int maxCandles, int historyPageSize)
    {
      foreach (int candleWidth in candleWidths)
      {
        factories.Add(candleWidth, new CandlesDataFactory(clientUpdaterProvider, candleWidth, maxCandles, historyPageSize));
      }
    }

    public CandleRepository Bind(object requester, TradeBoxBasic tradeBox, int candleWidth)
    {
      // VerifyAccess throws when called off the UI thread; providerUsages has no locking and
      // relies on this.
      EnsureDispatcherThread();

      //Vorteil ist hier, dass zwischen dem verwenden von verschiedenen Assets nicht die Kerzenprovider 'stoppen' müssen und eine erneute Lieferung angefordert wird,
      //sowie, dass Daten, die andere noch verwenden, vorhanden bleiben.
      RemoveRequesterUsage(requester);

      // If a sole requester rebinds to the same instance and width, its entry was just removed and
      // its stop queued, so a new repository is built and its start queues behind that stop.
      return BindExistingRepository(requester, tradeBox.OptionInstanceID, candleWidth) ??
                BindNewRepository(requester, tradeBox, candleWidth);
    }

    /// <summary>
    /// Binds new data provider and repository.
    /// </summary>
    private CandleRepository BindNewRepository(object requester, TradeBoxBasic tradeBox, int candleWidth)
    {
      // A width not passed to InitializeSettings throws KeyNotFoundException here.
      var repository = factories[candleWidth].CreateRepository(tradeBox.OptionInstanceID);
      // Subscribed before the provider starts, so the initialization result cannot be missed.
      repository.OnInitialized += RepositoryOnInitialized;

      var provider = factories[candleWidth].CreateProvider(tradeBox, repository);
      providerUsages.Add((CandlesDataProvider)provider, new List<object> { requester });

      //- START provider
      tasksQueue.EnqueueTask(tradeBox.OptionInstanceID, provider.GetStartAsync());

      return (CandleRepository)repository;
    }

    /// <summary>
    /// Binds existing data provider and repository.
    /// </summary>
    private CandleRepository BindExistingRepository(object requester, int optionInstanceId, int candleWidth)
    {
      // With no match FirstOrDefault yields a default pair whose Value is null, which the check
      // below treats as not found.
      var result = providerUsages.FirstOrDefault(x => x.Key.CandleWidth == candleWidth && x.Key.OptionInstanceId == optionInstanceId);
      if (result.Value != null)
      {
        result.Value.Add(requester);
        return (CandleRepository)result.Key.Repository;
      }
      return null;
    }

    public delegate void BindFailedEventHandler(object sender, CandlesDataProvider provider);
    public BindFailedEventHandler BindFailed;

    private void RepositoryOnInitialized(object source, bool success)
    {
      var repository = (IObservableRepository<Candle>)source;
      // Unsubscribes so the handler runs once per repository.
      repository.OnInitialized -= RepositoryOnInitialized;
      if (!success)
      {
        //remove
        var search = providerUsages.FirstOrDefault(x => x.Key.Repository == source);
        if (search.Key != null)
        {
          // Removing a KeyValuePair through the collection interface removes the entry only when
          // both key and value match.
          this.providerUsages.Remove(search);
        }

        //broadcast
        if (BindFailed != null)
        {
          // Receives the removed provider, or null if no entry held this repository.
          this.BindFailed.Invoke(this, search.Key);
        }
      }
    }

    private void RemoveRequesterUsage(object requester)
    {
      // Linear scan over all providers for the list holding this requester.
      var search = providerUsages.FirstOrDefault(x => x.Value.Contains(requester));
      if (search.Value == null) return;

      search.Value.Remove(requester);
      if (search.Value.Count == 0)
      {
        //tear down
        this.providerUsages.Remove(search);

        // Deregister from repository
        search.Key.Repository.OnInitialized -= RepositoryOnInitialized;

        //- STOP provider
        tasksQueue.EnqueueTask(search.Key.OptionInstanceId, search.Key.GetStopAsync());
      }
    }

    private void EnsureDispatcherThread()
    {
      Application.Current.Dispatcher.VerifyAccess();
    }
  }
}
