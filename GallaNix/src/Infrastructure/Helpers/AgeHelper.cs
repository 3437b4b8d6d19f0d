using System;
using System.Text;
using NodaTime;
using Period = NodaTime.Period;

namespace GallaNix.Infrastructure.Helpers
{
    public static class AgeHelper
    {
        public static int GetAgeInMonth(DateTime startDate)
        {
            return GetAgeInMonth(startDate, DateTime.Today);
        }

        /// <summary>
        /// Counts whole months only; the remaining days are dropped.
        /// </summary>
        public static int GetAgeInMonth(DateTime startDate, DateTime endDate)
        {
            Period period = NodaTimeHelper.GetPeriod(startDate, endDate, PeriodUnits.Months);

            return period.Months;
        }

        /// <summary>
        /// Zero components are omitted, so an age of one year and three days yields "1 year, 3
        /// days", and identical dates yield an empty string.
        /// </summary>
        public static string GetAgeStringInYearsMonthDays(DateTime startDate, DateTime endDate, string separator = ", ")
        {
            Period period = NodaTimeHelper.GetPeriod(startDate, endDate,
                PeriodUnits.Years | PeriodUnits.Months | PeriodUnits.Days);

            StringBuilder ageBuilder = new StringBuilder();
            if (period.Years > 0)
            {
                ageBuilder.Append($"{period.Years} {StringHelper.GetYearDurationNominative(period.Years)}");
            }

            if (period.Months > 0)
            {
                // The separator is added only between parts, never leading.
                if (ageBuilder.Length > 0)
                {
                    ageBuilder.Append(separator);
                }

                ageBuilder.Append($"{period.Months} {StringHelper.GetMonthDurationNominative(period.Months)}");
            }

            if (period.Days > 0)
            {
                if (ageBuilder.Length > 0)
                {
                    ageBuilder.Append(separator);
                }

                ageBuilder.Append($"{period.Days} {StringHelper.GetDaysDurationNominative(period.Days)}");
            }

            return ageBuilder.ToString();
        }
    }
}
