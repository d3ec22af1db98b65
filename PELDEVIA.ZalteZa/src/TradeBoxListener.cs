/*
 * Adapts Lightstreamer table callbacks for trade box pages to TradingBoxManager. It forwards each
 * update with its item name and each snapshot end, and ignores lost updates and unsubscribe
 * notices.
 */
using Lightstreamer.DotNet.Client;

namespace PELDEVIA.ZalteZa
{
    public class TradeBoxListener : IHandyTableListener
    {
        private TradingBoxManager TradeManager { get; set; }  
        public TradeBoxListener(TradingBoxManager boxMng)
        {
            this.TradeManager = boxMng;
        }

        #region ListenerItf implementation

        /// <summary>
        /// itemName is the page item, which the manager passes on to its listeners with each event.
        /// </summary>
        public void OnUpdate(int itemPos, string itemName, IUpdateInfo update)
        {
            TradeManager.updateLightstreamerItem(itemName, update);
        }

        public void OnSnapshotEnd(int itemPos, string itemName)
        {
            TradeManager.onSnapshotEnd(itemPos, itemName);
        }

        public void OnRawUpdatesLost(int itemPos, string itemName, int lostUpdates)
        {
            // UNUSED
        }

        public void OnUnsubscr(int itemPos, string itemName)
        {
            // UNUSED
        }

        public void OnUnsubscrAll()
        {
            // UNUSED
        }

        #endregion
    }
}
