using System;
using System.Collections.Generic;
using System.Linq;
using GallaNix.Areas.SleepList.Models;
using GallaNix.Models.Enums;
using Xamarin.Core.Extensions;

namespace GallaNix.Infrastructure.Helpers
{
    public static class SleepStatsHelper
    {
        public static TimeSpan GetTotalSleepDuration(IEnumerable<IDurationItem> items)
        {
            var result = TimeSpan.Zero;

            // Only present sleeps count; negative durations are not filtered here, so they reduce
            // the total, unlike the day and night sums.
            foreach (var sleep in items.OfType<ISleep>().Where(x => x.TimeState == SleepState.Present))
                result += sleep.Duration;

            return result;
        }

        public static TimeSpan GetTotalSleepAndWakeDuration(IEnumerable<IDurationItem> input)
        {
            // Both parts are filtered to present items; the input is enumerated twice, so it
            // should be a stable collection.
            return TimeSpan.Zero + GetTotalSleepDuration(input) + GetTotalWakeDuration(input);
        }

        public static IEnumerable<ISleep> GetNightSleeps(IEnumerable<IDurationItem> items)
        {
            return items
                .OfType<ISleep>()
                .Where(
                    x =>
                        x.IsNight
                        && x.TimeState == SleepState.Present
                        && !x.Duration.IsLessThanZero());
        }

        public static TimeSpan GetNightSleepDuration(IEnumerable<IDurationItem> items)
        {
            var result = TimeSpan.Zero;
            var sleeps = GetNightSleeps(items);

            foreach (var sleep in sleeps)
                result += sleep.Duration;

            return result;
        }

        public static TimeSpan GetAverageNightSleepDuration(IEnumerable<IDurationItem> items)
        {
            var projection = GetNightSleeps(items);

            // Averaging ticks as double then converting back can lose sub-tick precision; an empty
            // set returns zero because Average would throw on no elements.
            if (projection.Any())
                return new TimeSpan(Convert.ToInt64(projection.Average(x => x.Duration.Ticks)));

            return TimeSpan.Zero;
        }

        public static IEnumerable<ISleep> GetDaySleeps(IEnumerable<IDurationItem> items)
        {
            return items
                .OfType<ISleep>()
                .Where(
                    x =>
                        !x.IsNight
                        && x.TimeState == SleepState.Present
                        && !x.Duration.IsLessThanZero());
        }

        public static TimeSpan GetDaySleepDuration(IEnumerable<IDurationItem> items)
        {
            var result = TimeSpan.Zero;
            var sleeps = GetDaySleeps(items);

            foreach (var sleep in sleeps)
                result += sleep.Duration;

            return result;
        }

        public static TimeSpan GetAverageDaySleepDuration(IEnumerable<IDurationItem> items)
        {
            var projection = GetDaySleeps(items);

            if (projection.Any())
                return new TimeSpan(Convert.ToInt64(projection.Average(x => x.Duration.Ticks)));

            return TimeSpan.Zero;
        }

        /// <summary>
        /// This count does not exclude negative durations, so it can exceed the number of sleeps
        /// averaged in GetAverageDaySleepDuration.
        /// </summary>
        public static int GetDaySleepCount(IEnumerable<IDurationItem> items)
        {
            return items
                .OfType<ISleep>()
                .Count(
                    x =>
                        !x.IsNight
                        && x.TimeState == SleepState.Present);
        }

        public static int GetNightSleepCount(IEnumerable<IDurationItem> items)
        {
            return items
                .OfType<ISleep>()
                .Count(
                    x =>
                        x.IsNight
                        && x.TimeState == SleepState.Present);
        }

        public static IEnumerable<IWake> GetTotalWakes(IEnumerable<IDurationItem> items)
        {
            return items
                .OfType<IWake>()
                .Where(x => !x.Duration.IsLessThanZero() && x.TimeState == SleepState.Present);
        }

        public static TimeSpan GetTotalWakeDuration(IEnumerable<IDurationItem> items)
        {
            var result = TimeSpan.Zero;
            var wakes = GetTotalWakes(items);

            foreach (var wake in wakes)
                result += wake.Duration;

            return result;
        }

        public static TimeSpan GetTotalDayWakeDuration(IEnumerable<IDurationItem> items)
        {
            var result = TimeSpan.Zero;
            var wakes = items
                .OfType<IWake>()
                .Where(
                    x =>
                        !x.IsNight
                        && !x.Duration.IsLessThanZero()
                        && x.TimeState == SleepState.Present);

            foreach (var wake in wakes)
                result += wake.Duration;

            return result;
        }

        public static TimeSpan GetAverageDayWakeDuration(IEnumerable<IDurationItem> items)
        {
            var projection = items
                .OfType<IWake>()
                .Where(
                    x =>
                        !x.IsNight
                        && x.TimeState == SleepState.Present
                        && !x.Duration.IsLessThanZero());

            if (projection.Any())
                return new TimeSpan(Convert.ToInt64(projection.Average(x => x.Duration.Ticks)));

            return TimeSpan.Zero;
        }

        public static TimeSpan GetTotalNightWakeDuration(IEnumerable<IDurationItem> items)
        {
            var result = TimeSpan.Zero;
            var wakes = items
                .OfType<IWake>()
                .Where(
                    x =>
                        x.IsNight
                        && !x.Duration.IsLessThanZero()
                        && x.TimeState == SleepState.Present);

            foreach (var wake in wakes)
                result += wake.Duration;

            return result;
        }

        public static TimeSpan GetAverageNightWakeDuration(IEnumerable<IDurationItem> items)
        {
            var projection = items
                .OfType<IWake>()
                .Where(
                    x =>
                        x.IsNight
                        && x.TimeState == SleepState.Present
                        && !x.Duration.IsLessThanZero());

            if (projection.Any())
                return new TimeSpan(Convert.ToInt64(projection.Average(x => x.Duration.Ticks)));

            return TimeSpan.Zero;
        }

        /// <summary>
        /// Counts events of present night sleeps; unlike GetNightSleeps, sleeps with negative
        /// duration are still included.
        /// </summary>
        public static int GetNightEventsCount(IEnumerable<IDurationItem> items)
        {
            var result = 0;
            var nightSleeps = items
                .OfType<ISleep>()
                .Where(x => x.IsNight && x.TimeState == SleepState.Present)
                .ToArray();

            if (nightSleeps.Any())
            {
                foreach (var sleep in nightSleeps)
                {
                    // A null Events array counts as zero wakings.
                    result += sleep.Events?.Length ?? 0;
                }
            }

            return result;
        }

        /// <summary>
        /// WAKE длительность до ночи
        /// </summary>
        public static TimeSpan GetWakeBeforeNight(IReadOnlyCollection<IDurationItem> items)
        {
            var result = TimeSpan.Zero;
            // Despite the name, this finds the last present night sleep; the wake is looked up
            // relative to it.
            var lastWake = items
                .OfType<ISleep>()
                .LastOrDefault(x => x.IsNight && x.TimeState == SleepState.Present);

            if (lastWake != null)
            {
                // IndexOf is an extension from Xamarin.Core.Extensions, so it uses that helper's
                // lookup; the item right after the last night sleep is read, meaning the list is
                // expected newest-first in reverse order of time. Example: items [Night sleep, Day
                // wake, Day sleep] gives the day wake at index 1.
                int index = items.IndexOf(lastWake);
                // ElementAtOrDefault returns null past the end, and the "as" cast yields null for
                // a sleep, so both cases fall through to zero.
                var beforeSleep = items.ElementAtOrDefault(index + 1) as IWake;

                if (beforeSleep != null && !beforeSleep.IsNight && beforeSleep.TimeState == SleepState.Present)
                {
                    result = beforeSleep.Duration;
                }
            }

            return result;
        }

        public static TimeSpan GetNightSleepBeginTime(IReadOnlyCollection<IDurationItem> items)
        {
            var result = TimeSpan.Zero;

            if (items.Any())
            {
                // Reverse makes FirstOrDefault pick the last night sleep in collection order,
                // matching the LastOrDefault in GetWakeBeforeNight.
                var nightSleeps = items
                    .Reverse()
                    .OfType<ISleep>()
                    .FirstOrDefault(x => x.IsNight && x.TimeState == SleepState.Present);

                if (nightSleeps != null)
                {
                    // Only the time of day is kept, so a sleep starting at 21:30 yields 21:30
                    // whatever its date.
                    result = nightSleeps.StartTime.TimeOfDay;
                }
            }

            return result;
        }

        /// <summary>
        /// WAKE длительность между днем
        /// </summary>
        public static TimeSpan GetWakeBetweenDaySleeps(IReadOnlyCollection<IDurationItem> items, int wakeIndex)
        {
            var result = TimeSpan.Zero;

            // Sorting by StartTime makes the wake index count from the earliest item, independent
            // of the order the caller passes.
            var orderedItems = items.OrderBy(x => x.StartTime).ToArray();
            var wakes = orderedItems
                .OfType<IWake>()
                .Where(x => x.TimeState == SleepState.Present && !x.IsNight)
                .ToArray();
            var firstItem = orderedItems.FirstOrDefault();

            int index;

            // When the day opens with a past night sleep, the first day wake already follows a
            // sleep, so wakeIndex maps directly; otherwise the first counted wake is shifted by
            // one. Example: wakeIndex 1 reads wakes[1] in the first case and wakes[0] in the
            // second.
            if (firstItem is ISleep && firstItem.IsNight && firstItem.TimeState == SleepState.Past)
            {
                index = wakeIndex;
            }
            else
            {
                index = wakeIndex - 1;
            }

            // A negative index, from wakeIndex 0 in the shifted case, returns zero instead of
            // throwing.
            if (index >= 0)
            {
                var wake = wakes.ElementAtOrDefault(index);

                if (wake != null)
                {
                    result = wake.Duration;
                }
            }

            return result;
        }

        public static TimeSpan GetMedianTimeSpanValue(IEnumerable<TimeSpan> durations)
        {
            // Empty input returns zero rather than failing in the sort or indexing below.
            if (durations.Any())
            {
                // Working in minutes as double keeps fractional minutes, so the result is not
                // rounded to whole minutes.
                var inputMinutes = durations.Select(x => x.TotalMinutes).ToArray();
                var median = 0.0;

                Array.Sort(inputMinutes);

                // With an even count the median is the mean of the two middle values. Example: 30,
                // 40, 50, 70 minutes give (40 + 50) / 2 = 45 minutes.
                if (inputMinutes.Length % 2 == 0)
                {
                    var firstElement = inputMinutes[inputMinutes.Length / 2 - 1];
                    var secondElement = inputMinutes[inputMinutes.Length / 2];
                    median = (firstElement + secondElement) / 2.0;
                }
                else if (inputMinutes.Length % 2 == 1)
                {
                    median = inputMinutes[inputMinutes.Length / 2];
                }

                return TimeSpan.FromMinutes(median);
            }

            return TimeSpan.Zero;
        }

        public static int GetMedianIntValue(IEnumerable<int> inputValues)
        {
            if (inputValues.Any())
            {
                var input = inputValues.ToArray();
                var median = 0.0;
                var count = input.Length;

                Array.Sort(input);

                if (count % 2 == 0)
                {
                    var firstElement = input[input.Length / 2 - 1];
                    var secondElement = input[input.Length / 2];
                    // Dividing by 2.0 keeps the half, but the int cast below truncates it.
                    // Example: 3 and 4 give 3.5, returned as 3.
                    median = (firstElement + secondElement) / 2.0;
                }
                else if (count % 2 == 1)
                {
                    median = input[input.Length / 2];
                }

                return (int)median;
            }

            return 0;
        }
    }
}
