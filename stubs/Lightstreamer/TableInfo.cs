// Stand-in for the legacy Lightstreamer .NET client library (see LSClient.cs): the table
// description, the listener contracts and the key of a subscribed table.
using System;

namespace Lightstreamer.DotNet.Client
{
    public class ExtendedTableInfo
    {
        private readonly string[] items;

        public ExtendedTableInfo(string[] items, string mode, string[] fields, bool snapshot)
        {
            if (items == null || items.Length == 0 || fields == null || fields.Length == 0)
                throw new SubscrException("A table needs items and fields");
            this.items = items;
            Fields = fields;
        }

        public string[] Fields { get; private set; }

        public string DataAdapter { get; set; }

        public double RequestedMaxFrequency { get; set; }

        /// <summary>
        /// The items joined by spaces.
        /// </summary>
        public string Group
        {
            get { return string.Join(" ", items); }
        }
    }

    public interface IUpdateInfo
    {
        /// <summary>
        /// Field positions start at 1.
        /// </summary>
        string GetNewValue(int fieldPos);
        bool Snapshot { get; }
        int NumFields { get; }
    }

    public interface IHandyTableListener
    {
        void OnUpdate(int itemPos, string itemName, IUpdateInfo update);
        void OnSnapshotEnd(int itemPos, string itemName);
        void OnRawUpdatesLost(int itemPos, string itemName, int lostUpdates);
        void OnUnsubscr(int itemPos, string itemName);
        void OnUnsubscrAll();
    }

    public class SubscribedTableKey
    {
        /// <summary>
        /// The push server's number of the table.
        /// </summary>
        public int Table { get; set; }
    }

    public class SubscrException : Exception
    {
        public SubscrException(string message) : base(message) { }
    }

    public class PushConnException : Exception
    {
        public PushConnException(string message) : base(message) { }
    }

    public class PushServerException : Exception
    {
        public PushServerException(string message) : base(message) { }
    }

    public class PushUserException : Exception
    {
        public PushUserException(string message) : base(message) { }
    }
}
