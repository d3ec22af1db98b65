/*
 * Mirrors trade action add, update and delete notifications from the client updater into a
 * repository. StartReceivingData subscribes to the event; a second call subscribes again and every
 * change is applied twice.
 */
using CA.Framework.Trading;
using Model;
using SyriNex.BusinessLogic.DataFlow.Repository;

namespace SyriNex.BusinessLogic.DataFlow.DataProvider
{
  public class TradeActionDataProvider : IDataProvider<TradeActionBasic>
  {
    private readonly IClientUpdaterProviderServices provider;

    public IObservableRepository<TradeActionBasic> Repository { get; private set; }

    public TradeActionDataProvider(IObservableRepository<TradeActionBasic> repository,IClientUpdaterProviderServices clientUpdaterProvider)
    {
      this.Repository = repository;
      this.provider = clientUpdaterProvider;
    }

    public void StartReceivingData()
    {
      provider.UpdateTradeActionsEvent += ClientUpdateProviderOnUpdateTradeActionsEvent;
    }

    private void ClientUpdateProviderOnUpdateTradeActionsEvent(TradeActionBasic tradeAction, EAction action)
    {
      // Any other action value is ignored.
      switch (action)
      {
        case EAction.Add:
          OnAdd(tradeAction);
          break;

        case EAction.Update:
          OnUpdate(tradeAction);
          break;

        case EAction.Delete:
          OnDelete(tradeAction);
          break;
      }
    }

    private void OnAdd(TradeActionBasic tradeAction)
    {
      // Stores the received instance itself, not a copy.
      Repository.Add(tradeAction);
    }

    private void OnUpdate(TradeActionBasic tradeAction)
    {
      // Copies the incoming fields into the stored instance with the same id; with no match
      // nothing happens.
      Repository.Update(x => x.TradeActionID == tradeAction.TradeActionID, t => t.CopyFrom(tradeAction));
    }

    private void OnDelete(TradeActionBasic tradeAction)
    {
      Repository.Remove(x => x.TradeActionID == tradeAction.TradeActionID);
    }
  }
}
