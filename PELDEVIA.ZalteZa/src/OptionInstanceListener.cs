/*
 * Adapts Lightstreamer table callbacks for one option instance. Snapshot-end and update events go
 * to the OptionInstanceManager together with the instance ID fixed at construction. Unsubscribe
 * and lost-update events are ignored.
 */
using Lightstreamer.DotNet.Client;

namespace PELDEVIA.ZalteZa
{
    public class OptionInstanceListener : IHandyTableListener
    {
        private OptionInstanceManager mManager;
        private int mOptionInstanceID;

        public OptionInstanceListener(OptionInstanceManager oiManager, int optionInstanceID)
        {
            mManager = oiManager;
            mOptionInstanceID = optionInstanceID;
        }

        public void OnSnapshotEnd(int itemPos, string itemName)
        {
            mManager.OnSnapshotEnd(itemPos, itemName, mOptionInstanceID);
        }

        public void OnUpdate(int itemPos, string itemName, IUpdateInfo update)
        {
            // The item position and name are dropped here; only the instance ID and the update
            // reach the manager.
            mManager.updateLightstreamerItem(mOptionInstanceID, update);
            return;
        }


        public void OnRawUpdatesLost(int itemPos, string itemName, int lostUpdates)
        {
        }

        public void OnUnsubscr(int itemPos, string itemName)
        {
        }

        public void OnUnsubscrAll()

        {
        }
    }
}
