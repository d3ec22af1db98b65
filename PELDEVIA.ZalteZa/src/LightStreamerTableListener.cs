/*
 * Bundles a subscribed table with its group name, key and handler; the group name is copied from
 * the table at construction.
 */
using Lightstreamer.DotNet.Client;

namespace PELDEVIA.ZalteZa
{
    public class LightStreamerTableListener
    {
        public string GroupName { get; set; }
        public SubscribedTableKey Key { get; set; }
        public ExtendedTableInfo Table { get; set; }
        public IHandyTableListener Listener { get; set; }
        /// <summary>
        /// Every instance holds this same shared key until Key is reassigned.
        /// </summary>
        public static readonly SubscribedTableKey DefaultTableKey = new SubscribedTableKey();

        public LightStreamerTableListener(ExtendedTableInfo table, IHandyTableListener listener)
        {
            GroupName = table.Group;
            Key = DefaultTableKey;
            Table = table;
            Listener = listener;
        }
    }
}
