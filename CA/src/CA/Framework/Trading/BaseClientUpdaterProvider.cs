#region

using System.Collections.Generic;
using Model;
using Model.ClientModels;

#endregion

namespace CA.Framework.Trading
{
    /// <summary>
    /// Base class of the background update providers.
    /// It forwards updates to the client through events.
    /// </summary>
    public abstract class BaseClientUpdaterProvider : IClientUpdaterProviderServices
    {
        /// <summary>
        /// Raised when a TradeBoxBasic changes.
        /// </summary>
        public event UpdateTradeBoxesDelegate UpdateTradeBoxesEvent;

        /// <summary>
        /// Raised when an option instance receives a new strike.
        /// </summary>
        public event UpdateOptionInstanceDelegate UpdateOptionInstanceEvent;

        /// <summary>
        /// Raised when the Soi list changes.
        /// </summary>
        public event UpdateSoiListDelegate UpdateSoiListEvent;

        /// <summary>
        /// Raised when an item of the Soi list changes.
        /// </summary>
        public event UpdateSoiListItemsDelegate UpdateSoiListItemEvent;

        /// <summary>
        /// Raised when an item of the SoiDS changes.
        /// </summary>
        public event UpdateSoiDSItemsDelegate UpdateSoiDSItemEvent;

        /// <summary>
        /// Raised when a TradeActionBasic changes.
        /// </summary>
        public event UpdateTradeActionsDelegate UpdateTradeActionsEvent;

        /// <summary>
        /// Initialization of the provider
        /// </summary>
        /// <param name="traderID"></param>
        /// <param name="configData"></param>
        public virtual void Init(string traderID, ProviderConfigurationData configData)
        {
        }

        /// <summary>
        /// Subscribe the Streamer to desired OptionsInstance
        /// </summary>
        /// <param name="optionInstanceID">OptionInstanceId of the object needed</param>
        /// <returns>Returns success status</returns>
        public abstract bool SubscribeOptionInstance(int optionInstanceID);


        /// <summary>
        /// Unsubscribes from desired OptionInstance updates
        /// </summary>
        /// <param name="optionInstanceID">InstanceId of the OptionInstance</param>
        public abstract void UnsubscribeOptionInstance(int optionInstanceID);


        /// <summary>
        /// Unsubscribes from all OptionInstances
        /// </summary>
        public abstract void UnsubscribeAll();


        /// <summary>
        /// Shuts the streamer down
        /// </summary>
        public abstract void Shutdown();

        /// <summary>
        /// Registers a client for Soi Updates
        /// </summary>
        /// <param name="optionInstanceID"></param>
        /// <returns></returns>
        public abstract bool SubscribeSoiList(int optionInstanceID);


        /// <summary>
        /// Removes a client from Soi Updates
        /// </summary>
        /// <param name="optionInstanceID"></param>
        public abstract void UnsubscribeSoiList(int optionInstanceID);

        /// <summary>
        /// Unlike SubscribeSoiList, this reports no success status.
        /// </summary>
        public abstract void SubscribeSoiDS(int optionInstanceID);

        public abstract void UnsubscribeSoiDS(int optionInstanceID);

        #region Provides updates to the client.

        /// <summary>
        /// This method sends an TradeBoxBasic update via invoke on subscribed routines of the client.
        /// </summary>
        /// <param name="tradeBox">TradeBoxBasic object</param>
        /// <param name="action">New, Update, Delete</param>
        public void UpdateTradeBoxes(TradeBoxBasic tradeBox, EAction action)
        {
            // With no subscribers, the update is silently dropped.
            if (UpdateTradeBoxesEvent != null)
            {
                // Handlers run synchronously on the caller's thread. An exception from a handler
                // propagates back to the provider that raised the update.
                UpdateTradeBoxesEvent(tradeBox, action);
            }
        }

        /// <summary>
        /// This method sends an Update of a OptionInstance update via invoke on subscribed routines of the client.
        /// </summary>
        /// <param name="optionInstanceID">ID of the OptionInstance</param>
        /// <param name="strike">Strike object</param>
        /// <param name="action">New, Update, Delete</param>
        public void UpdateOptionInstance(int optionInstanceID, Strike strike, EAction action)
        {
            // With no subscribers, the strike update is dropped.
            if (UpdateOptionInstanceEvent != null)
            {
                UpdateOptionInstanceEvent(optionInstanceID, strike, action);
            }
        }

        /// <summary>
        /// This method sends an update of at least one SOI to the instance. 
        /// The update is sent via invoke on subscribed routines of the client.
        /// </summary>
        /// <param name="soiData">SoiData items where at least one element is containing new updates</param>
        public void UpdateSoiList(IEnumerable<SoiDataModel> soiData)
        {
            // With no subscribers, the list update is dropped.
            if (UpdateSoiListEvent != null)
            {
                UpdateSoiListEvent(soiData);
            }
        }

        /// <summary>
        /// Provides an update of an item inside of the SoiList
        /// </summary>
        /// <param name="soiData">New Data of the Soi</param>
        /// <param name="tradeAction">Kind of change: New, Update or Delete</param>
        public void UpdateSoiListItem(SoiDataModel soiData, EAction tradeAction)
        {
            // With no subscribers, the item update is dropped.
            if (UpdateSoiListItemEvent != null)
            {
                UpdateSoiListItemEvent(soiData, tradeAction);
            }
        }

        /// <summary>
        /// Provides an update of an item inside of the SoiDS
        /// </summary>
        /// <param name="soiData">New Data of the Soi</param>
        public void UpdateSoiDSItem(SoiDataModel soiData)
        {
            // With no subscribers, the item update is dropped.
            if (UpdateSoiDSItemEvent != null)
            {
                UpdateSoiDSItemEvent(soiData);
            }
        }

        /// <summary>
        /// Provides an update of an item in TradeActions
        /// </summary>
        /// <param name="tradeAction">TradeActionBasic object.</param>
        /// <param name="tradeActionAction">Kind of change: New, Update or Delete</param>
        public void UpdateTradeActions(TradeActionBasic tradeAction, EAction tradeActionAction)
        {
            // With no subscribers, the trade action update is dropped.
            if (UpdateTradeActionsEvent != null)
            {
                UpdateTradeActionsEvent(tradeAction, tradeActionAction);
            }
        }

        #endregion
    }
}
