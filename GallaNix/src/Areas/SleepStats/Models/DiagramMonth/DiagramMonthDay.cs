using GallaNix.Areas.SleepList.Models;
using GallaNix.Infrastructure.Helpers;
using System;
using Xamarin.Core.Interfaces;

namespace GallaNix.Areas.SleepStats.Models.DiagramMonth
{
    /// <summary>
    /// One day row of the month diagram; totals are computed once in the constructor from the given
    /// arrays.
    /// </summary>
    public sealed class DiagramMonthDay : IUiListItem
    {
        public bool IsFirst { get; set; }
        public bool IsLast { get; set; }

        public DiagramMonthDay(DateTime date, ISleep[] nightSleeps, ISleep[] daySleeps, IWake[] wakes)
        {
            Date = date;

            NightSleeps = nightSleeps;
            // Durations are fixed at construction and not recalculated if the arrays change later.
            NightSleepDuration = SleepStatsHelper.GetNightSleepDuration(nightSleeps);

            DaySleeps = daySleeps;
            DaySleepDuration = SleepStatsHelper.GetDaySleepDuration(daySleeps);

            Wakes = wakes;
            WakeDuration = SleepStatsHelper.GetTotalWakeDuration(wakes);
        }
        public DateTime Date { get; }
        public ISleep[] NightSleeps { get; }
        public TimeSpan NightSleepDuration { get; }
        public ISleep[] DaySleeps { get; }
        public TimeSpan DaySleepDuration { get; }
        public IWake[] Wakes { get; }
        public TimeSpan WakeDuration { get; }
    }
}
