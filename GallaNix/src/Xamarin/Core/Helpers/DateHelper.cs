using System;

namespace Xamarin.Core.Helpers
{
    public static class DateHelper
    {
        /// <summary>
        /// True when date lies in [start, end], bounds included.
        /// </summary>
        public static bool IsDateIntersected(DateTime start, DateTime end, DateTime date)
        {
            return date >= start && date <= end;
        }
    }
}
