using System;
using System.Globalization;

namespace Xamarin.Core.Helpers
{
    public static class TimeSpanHelper
    {
        /// <summary>
        /// end - start; a missing end means the interval is still running.
        /// </summary>
        public static TimeSpan GetDuration(DateTime start, DateTime? end)
        {
            return (end ?? DateTime.Now) - start;
        }

        public static bool IsIntersected(TimeSpan start1, TimeSpan end1, TimeSpan start2, TimeSpan end2)
        {
            return start1 < end2 && start2 < end1;
        }

        /// <summary>
        /// True when value lies strictly between start and end.
        /// </summary>
        public static bool IsIntersectedWithoutBounds(TimeSpan start, TimeSpan end, TimeSpan value)
        {
            return value > start && value < end;
        }

        public static TimeSpan ParseFromString(string value)
        {
            return TimeSpan.TryParse(value, CultureInfo.InvariantCulture, out var result) ? result : TimeSpan.Zero;
        }

        public static string ParseFromTimeSpan(TimeSpan value)
        {
            return value.ToString("c", CultureInfo.InvariantCulture);
        }
    }
}
