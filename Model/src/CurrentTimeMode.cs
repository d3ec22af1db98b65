/*
 * Two modes for deriving current time, with or without the local time zone.
 */
namespace Model
{
    public enum CurrentTimeMode
    {
        ServerTime,
        ServerTimePlusLocalTimeZone
    }
}
