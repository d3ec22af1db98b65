namespace Model
{
    /// <summary>
    /// Unknown is last, so an unset value reads as Displayed.
    /// </summary>
    public enum EOptionStatus
    {
        Displayed,
        Opened,
        /// <summary>Trading stopped so no trade actions can be opened</summary>
        Stopped,
        Closed,
        Cancelled,
        Suspended,
        Unknown
    }
}
