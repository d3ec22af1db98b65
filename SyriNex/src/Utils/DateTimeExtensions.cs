/*
 * Reports whether a date falls on Saturday or Sunday, whatever its time of day.
 */
using System;

namespace SyriNex.Utils
{
    internal static class DateTimeExtensions
    {
        public static bool IsWeekendTime(this DateTime time)
        {
            return time.DayOfWeek == DayOfWeek.Saturday || time.DayOfWeek == DayOfWeek.Sunday;
        }
    }
}
