/*
 * Declares a contract for a provider that is set up with a trader ID and configuration data, takes
 * subscribe and unsubscribe calls keyed by option instance ID, and reports changes back through
 * events. Most change events carry an EAction value alongside the changed trade box, strike, SOI
 * item or trade action.
 */
using System.Collections.Generic;

using Model;
using Model.ClientModels;

namespace CA.Framework.Trading
{
    public interface IClientUpdaterProviderServices
    {
        /// <summary>
        /// Takes the trader ID and provider configuration that the provider is set up with.
        /// </summary>
        void Init(string traderID, ProviderConfigurationData configData);
        bool SubscribeOptionInstance(int optionInstanceID);
        void UnsubscribeOptionInstance(int optionInstanceID);
        void UnsubscribeAll();
        void Shutdown();
        event UpdateTradeBoxesDelegate UpdateTradeBoxesEvent;
        event UpdateOptionInstanceDelegate UpdateOptionInstanceEvent;
        event UpdateSoiListDelegate UpdateSoiListEvent;
        event UpdateSoiListItemsDelegate UpdateSoiListItemEvent;
        event UpdateSoiDSItemsDelegate UpdateSoiDSItemEvent;
        event UpdateTradeActionsDelegate UpdateTradeActionsEvent;        
        bool SubscribeSoiList(int optionInstanceID);
        void UnsubscribeSoiList(int optionInstanceID);
        void SubscribeSoiDS(int optionInstanceID);
        void UnsubscribeSoiDS(int optionInstanceID);
    }

    public delegate void UpdateTradeBoxesDelegate(TradeBoxBasic tradeBox, EAction action);
    public delegate void UpdateOptionInstanceDelegate(int optionInstanceID, Strike strike, EAction action);
    /// <summary>
    /// Carries a whole sequence of SOI data at once, unlike the per-item list event that pairs one
    /// item with an EAction.
    /// </summary>
    public delegate void UpdateSoiListDelegate(IEnumerable<SoiDataModel> soiData);
    public delegate void UpdateSoiListItemsDelegate(SoiDataModel soiData, EAction tradeAction);
    /// <summary>
    /// Has no EAction parameter, so handlers receive only the SOI data item itself.
    /// </summary>
    public delegate void UpdateSoiDSItemsDelegate(SoiDataModel soiData);
    public delegate void UpdateTradeActionsDelegate(TradeActionBasic tradeAction, EAction tradeActionAction);
}
