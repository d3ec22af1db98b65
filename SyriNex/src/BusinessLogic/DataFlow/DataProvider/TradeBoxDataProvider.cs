/*
 * Feeds trade box notifications from the client updater into a TradeBoxRepository, filtered by the
 * current application settings. A snapshot marks the repository initialized; add, update and
 * delete apply only to boxes that pass IsTradeBoxEnabled. Adds store a copy, and updates copy new
 * values into the stored instance.
 */
using System;
using System.Linq;
using CA.Framework.Trading;
using Model;
using SyriNex.BusinessLogic.DataFlow.Repository;

namespace SyriNex.BusinessLogic.DataFlow.DataProvider
{
  public class TradeBoxDataProvider : IDataProvider<TradeBoxBasic>
  {
    private readonly IClientUpdaterProviderServices provider;

    public IObservableRepository<TradeBoxBasic> Repository { get; private set; }

    public TradeBoxDataProvider(TradeBoxRepository repository,IClientUpdaterProviderServices clientUpdaterProvider)
    {
      this.Repository = repository;
      this.provider = clientUpdaterProvider;
    }

    public void StartReceivingData()
    {
      provider.UpdateTradeBoxesEvent += ClientUpdateProviderOnUpdateTradeBoxesEvent;
    }

    private void ClientUpdateProviderOnUpdateTradeBoxesEvent(TradeBoxBasic tradeBox, EAction action)
    {
      // Checked before the filter, so a snapshot counts even when tradeBox is null.
      if (action == EAction.Snapshot)
      {
        OnSnapshot();
        return;
      }

      // Disabled boxes are dropped for every action, deletes included.
      if (!IsTradeBoxEnabled(tradeBox)) return;

      switch (action)
      {
        case EAction.Add:
          OnAdd(tradeBox);
          break;

        case EAction.Update:
          OnUpdate(tradeBox);
          break;

        case EAction.Delete:
          OnDelete(tradeBox);
          break;
      }
    }

    private void OnAdd(TradeBoxBasic item)
    {
      // A copy keeps the stored box independent of the object the updater passes in.
      var copy = new TradeBoxBasic();
      copy.CopyFrom(item);
      Repository.Add(copy);
    }

    private void OnUpdate(TradeBoxBasic item)
    {
      Repository.Update(x => x.TradeBoxID == item.TradeBoxID, x => x.CopyFrom(item));
    }

    private void OnDelete(TradeBoxBasic item)
    {
      Repository.Remove(x => x.TradeBoxID == item.TradeBoxID);
    }

    private void OnSnapshot()
    {
      // Always reports success, which sets IsInitialized and raises OnInitialized.
      Repository.Initialized(true);
    }

    private static bool IsTradeBoxEnabled(TradeBoxBasic tradeBox)
    {
      // Boxes without an asset name are never accepted.
      if (tradeBox == null || tradeBox.AssetName == null) return false;

      // Delete blocked assets
      if (ApplicationContext.Current.Settings.BlockedAssets.Any() &&
          ApplicationContext.Current.Settings.BlockedAssets.Any(x => x != null && x.Equals(tradeBox.AssetName, StringComparison.InvariantCultureIgnoreCase)))
      {
        return false;
      }

      // Delete all NHL Trade Boxes from "normal" hedge
      if (!ApplicationContext.Current.Settings.MultiOptionModeEnabled &&
          (tradeBox.TradeBoxType != ETradeBoxType.HighLow && tradeBox.TradeBoxType != ETradeBoxType.NewHighLow))
      {
        return false;
      }

      // Delete "normal" hedge trade boxes from NHL
      if (ApplicationContext.Current.Settings.IsNhlModeEnabled && tradeBox.TradeBoxType == ETradeBoxType.HighLow ||
          !ApplicationContext.Current.Settings.IsNhlModeEnabled && tradeBox.TradeBoxType == ETradeBoxType.NewHighLow)
      {
        return false;
      }

      return true;
    }
  }
}
