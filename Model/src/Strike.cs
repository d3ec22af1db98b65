namespace Model
{
    /// <summary>
    /// Trade action event data structure
    /// </summary>
    public class Strike
    {
        /// <summary>
        /// Current price
        /// </summary>
        public double Value { get; set; }
        /// <summary>
        /// Time of price
        /// </summary>
        public long TimePoint { get; set; }
    }
}
