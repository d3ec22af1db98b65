/*
 * Data record for one trade box, holding its status, timing, boundaries and quotes mostly as
 * strings; equality is decided by tradeBoxID.
 */
using System;
using Model;

namespace PELDEVIA.ZalteZa
{
    public class TradeBox
    {
        /// <summary>
        /// Values expected in the status field; FUTURE holds the text Unknown.
        /// </summary>
        public static readonly string DISPLAYED = "Displayed";
        public static readonly string OPENED = "Opened";
        public static readonly string STOPPED = "Stopped";
        public static readonly string CLOSED = "Closed";
        public static readonly string SUSPENDED = "Suspended";
        public static readonly string FUTURE = "Unknown";

        /// <summary>
        /// DOWN is the first member, with value zero, so an unset trend field reads as DOWN.
        /// </summary>
        public enum StrikeTrend
        {
            DOWN,
            UP,
            NONE
        }

        public int tradeBoxID;
        public string strike;
        public string ticker;
        public string assetName;
        public int returnRate;
        public int protectionRate;
        public string status;
        public int position;
        public DateTime openTime;
        public int optionInstanceID;
        public DateTime expirationTime;
        public DateTime stopTime;
        public string expirationValue;
        public string optionType;
        public string boundryAbove;
        public string boundryBelow;
        public StrikeTrend trend;
        public string duration;
        public long timeStamp;
        public string Group;
        public string ExpirationType;
        public string FixedDurationTime;
        public string PipSize;
        public string Bid;
        public string Ask;

        /// <summary>
        /// Two boxes are equal when their tradeBoxID values match, whatever the other fields hold;
        /// obj is cast directly to TradeBox.
        /// </summary>
        public override bool Equals(Object obj)
        {
            return ((TradeBox)obj).tradeBoxID == tradeBoxID ? true : false;
        }
    }
}
