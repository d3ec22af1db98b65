/*
 * Keeps an observable repository of SoiModel rows in step with the soi list that the client
 * updater pushes for one option instance. Starting attaches the provider's list and item event
 * handlers and then requests the list; stopping reverses both. A full-list push adds the rows that
 * are missing, and an item push adds, updates or removes one row, with both handlers moving the
 * repository work onto the WPF dispatcher. Each row gets ratios of LotAmount to the ask prices,
 * and enabled flags that need the ask to lie strictly between zero and LotAmount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using CA.Framework.Trading;
using General.Common;
using SyriNex.BusinessLogic.DataFlow.Repository;
using Model;
using Model.ClientModels;

namespace SyriNex.BusinessLogic.DataFlow.DataProvider
{
    /// <summary>
    /// Provides list with soi prices for current investProperty
    /// </summary>
    public class SoiDataProvider : IOIDependendDataProvider<SoiModel>
    {
        private readonly IClientUpdaterProviderServices provider;

        public int OptionInstanceId { get; private set; }
        public IObservableRepository<SoiModel> Repository { get; private set; }
        /// <summary>
        /// Numerator of every call and put ratio and the exclusive upper bound for the enabled
        /// flags.
        /// </summary>
        public double LotAmount { get; private set; }

        /// <summary>
        /// Nothing is subscribed here; the provider stays idle until the task from GetStartAsync
        /// runs.
        /// </summary>
        public SoiDataProvider(IClientUpdaterProviderServices clientUpdaterProvider, IObservableRepository<SoiModel> repository, int optionInstanceId, double lotAmount)
        {
            this.provider = clientUpdaterProvider;
            this.Repository = repository;
            this.OptionInstanceId = optionInstanceId;
            this.LotAmount = lotAmount;
        }

        /// <summary>
        /// The task is created but not started, so nothing happens until the caller starts it; the
        /// handlers are attached before the list request so events raised in response to it find
        /// them in place.
        /// </summary>
        public System.Threading.Tasks.Task GetStartAsync()
        {
            return new System.Threading.Tasks.Task(() =>
            {
                SubscribeEvents();        
                provider.SubscribeSoiList(OptionInstanceId);
            });
        }

        /// <summary>
        /// Also returned unstarted; handlers are detached before unsubscribing, so no further
        /// updates reach the repository during the unsubscribe.
        /// </summary>
        public System.Threading.Tasks.Task GetStopAsync()
        {
            return new System.Threading.Tasks.Task(() =>
            {
                UnsubscribeEvents();
                provider.UnsubscribeSoiList(OptionInstanceId);
            });
        }
        
        private void SubscribeEvents()
        {
            provider.UpdateSoiListEvent +=ProviderOnUpdateSoiListEvent;
            provider.UpdateSoiListItemEvent += ProviderOnUpdateSoiListItemEvent;
        }

        private void UnsubscribeEvents()
        {
            provider.UpdateSoiListEvent -= ProviderOnUpdateSoiListEvent;
            provider.UpdateSoiListItemEvent -= ProviderOnUpdateSoiListItemEvent;
        }

        private void ProviderOnUpdateSoiListEvent(IEnumerable<SoiDataModel> soiData)
        {
            // Only the first item's OptionInstanceID is compared, so a batch is taken or dropped
            // as a whole; an empty batch is ignored and does not mark the repository initialized.
            if (!soiData.Any() || soiData.First().OptionInstanceID != OptionInstanceId)
                return;

            // Initialization is reported on the calling thread before the rows are added, since
            // adding happens later on the dispatcher.
            Repository.Initialized(true);

            // This handler returns once the loop is queued at DataBind priority; the repository is
            // changed only on the dispatcher thread.
            CommonServices.BeginSafeInvoke(Application.Current.Dispatcher, DispatcherPriority.DataBind, () =>
                {
                    foreach (SoiDataModel item in soiData)
                    {
                        // Rows already present by SoiID are left untouched, so a repeated full
                        // list neither duplicates nor refreshes them; new rows start with
                        // IsInitialized false.
                        if (!SoiExists(item))
                        {
                            Repository.Add(GetModelFromData(item, false));
                        }
                    }
                });
        }

        private void ProviderOnUpdateSoiListItemEvent(SoiDataModel soiData, EAction tradeAction)
        {
            // Events carrying another option instance's data are ignored.
            if (soiData.OptionInstanceID != OptionInstanceId)
                return;

            CommonServices.BeginSafeInvoke(Application.Current.Dispatcher, DispatcherPriority.DataBind, () =>
                {
                    switch (tradeAction)
                    {
                        // Add and Update are both an upsert keyed by SoiID, so an Add for a row
                        // that exists updates it; any action value other than these three falls
                        // through and does nothing.
                        case EAction.Add:    
                        case EAction.Update:
                            if (SoiExists(soiData))
                            {
                                UpdateSoi(soiData);
                            }
                            else
                            {
                                AddSoi(soiData);
                            }

                            break;
                        case EAction.Delete:
                            RemoveSoi(soiData);

                            break;
                    }
                });
        }

        /// <summary>
        /// Rows added from item events are marked initialized, unlike rows seeded from the full
        /// list.
        /// </summary>
        public void AddSoi(SoiDataModel model)
        {
            Repository.Add(GetModelFromData(model,true));
        }

        public void UpdateSoi(SoiDataModel model)
        {
            var id = model.SoiID;
            // Matches rows by SoiId and rewrites every price field in place, recomputing ratios
            // and flags exactly as GetModelFromData does, then marks the row initialized.
            Repository.Update(x => x.SoiId.Equals(id), item =>
                {
                    item.Strike = model.SoiValue;
                    item.BidCallPrice = model.CallBidPrice;
                    item.BidPutPrice = model.PutBidPrice;
                    item.CallPrice = model.CallAskPrice;
                    item.PutPrice = model.PutAskPrice;
                    // With LotAmount 100 and a call ask of 40 the ratio is 2.5; a zero ask gives 0
                    // instead of dividing by zero.
                    item.CallRatio = model.CallAskPrice != 0 ? LotAmount/model.CallAskPrice : 0;
                    item.PutRatio = model.PutAskPrice != 0 ? LotAmount/model.PutAskPrice : 0;
                    // A side is tradable only when its ask is inside the allowed range; see
                    // IsSoiTradeValueInAllowedRange.
                    item.CallEnabled = IsSoiTradeValueInAllowedRange(model.CallAskPrice);
                    item.PutEnabled = IsSoiTradeValueInAllowedRange(model.PutAskPrice);
                    item.IsInitialized = true;
                });

            
        }

        public void RemoveSoi(SoiDataModel model)
        {
            var id = model.SoiID;
            // Rows are matched by SoiId alone; the prices in the delete event are not used.
            Repository.Remove(x => x.SoiId.Equals(id));

        }

        private bool SoiExists(SoiDataModel data)
        {
            // Linear scan of the current rows, so each pushed item costs one pass over the
            // repository.
            return Repository.Items.Any(x => x.SoiId == data.SoiID);
        }
        
        /// <summary>
        /// Builds a new row with the same derived values as UpdateSoi; rows from the full list keep
        /// the default of not initialized.
        /// </summary>
        private SoiModel GetModelFromData(SoiDataModel data, bool initialized = false)
        {
            //data.CallBidPrice - Bid
            //data.CallAskPrice - Ask

            var model = new SoiModel
            {
                SoiId = data.SoiID,
                Strike = data.SoiValue,
                BidCallPrice = data.CallBidPrice,
                BidPutPrice = data.PutBidPrice,
                CallPrice = data.CallAskPrice,
                PutPrice = data.PutAskPrice,
                CallRatio = data.CallAskPrice != 0 ? LotAmount / data.CallAskPrice : 0,
                PutRatio = data.PutAskPrice != 0 ? LotAmount / data.PutAskPrice : 0,
                CallEnabled = IsSoiTradeValueInAllowedRange(data.CallAskPrice),
                PutEnabled = IsSoiTradeValueInAllowedRange(data.PutAskPrice),
                IsInitialized = initialized,
            };
            return model;
        }

        private bool IsSoiTradeValueInAllowedRange(double value)
        {
            // Both bounds are exclusive: with LotAmount 100, asks of 0, 100 or a negative value
            // disable the side, while 99.5 enables it.
            return value > 0 && value < LotAmount;
        }
    }
}
