namespace RALTAFEN.ClientHistoryProvider
{
    /// <summary>
    /// The time frame of the candles
    /// </summary>
    internal enum TimeFrame
    {
        /// <summary>
        /// These numbers are sent to the server, so they must not be renumbered.
        /// </summary>
        None = 0,
        Minute = 1,
        Hour = 2,
        Day = 3,
        Week = 4,
        Month = 5,
        Year = 6,
        Second = 7
    } 
}
