using System;
using Lightstreamer.DotNet.Client;

namespace PELDEVIA.ZalteZa
{
    /// <summary>
    /// Passes the updates and the snapshot end of one table on to the manager that subscribed it.
    /// Lost updates and unsubscriptions are ignored.
    /// </summary>
    public class TableUpdatesListener : IHandyTableListener
    {
        private readonly Action<string, IUpdateInfo> onUpdate;
        private readonly Action<string> onSnapshotEnd;

        public TableUpdatesListener(Action<string, IUpdateInfo> onUpdate, Action<string> onSnapshotEnd)
        {
            this.onUpdate = onUpdate;
            this.onSnapshotEnd = onSnapshotEnd;
        }

        public void OnUpdate(int itemPos, string itemName, IUpdateInfo update)
        {
            onUpdate(itemName, update);
        }

        public void OnSnapshotEnd(int itemPos, string itemName)
        {
            onSnapshotEnd(itemName);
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
