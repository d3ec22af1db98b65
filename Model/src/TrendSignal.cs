/*
 * Trend signal for an asset: its direction, expiration time and length. Every property is marked
 * DataMember, so all four take part in DataContract serialization.
 */
using System;
using System.Runtime.Serialization;

namespace Model
{
    [DataContract]
    public class TrendSignal
    {
        [DataMember]
        public string AssetName { get; set; }
        [DataMember]
        public TrendSignalType Type { get; set; }
        [DataMember]
        public DateTime ExpirationTime { get; set; }
        [DataMember]
        public int SignalLength { get; set; }
    }
}
