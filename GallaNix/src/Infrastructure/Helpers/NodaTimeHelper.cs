using System;
using NodaTime;

namespace GallaNix.Infrastructure.Helpers
{
    public static class NodaTimeHelper
    {
        /// <summary>
        /// Converts both values to LocalDateTime, dropping the DateTimeKind, so the difference is
        /// taken on calendar fields with no time zone shift.
        /// </summary>
        public static Period GetPeriod(
            DateTime start,
            DateTime end,
            PeriodUnits units)
        {
            var startDateTime = LocalDateTime.FromDateTime(start);
            var endDateTime = LocalDateTime.FromDateTime(end);

            return Period.Between(startDateTime, endDateTime, units);
        }
    }
}
