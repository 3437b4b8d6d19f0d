using System;
using System.Windows.Input;

using GallaNix.Areas.SleepStats.Models.Stats.Base;
using GallaNix.DAL.Models.Norms;
using GallaNix.Resources;

using Xamarin.Forms;

namespace GallaNix.Areas.SleepStats.Models.Stats
{
    /// <summary>
    /// Total sleep checked against a range built from the day and night norms together; the tap
    /// command passed in is kept in Command.
    /// </summary>
    public sealed class TotalSleepStatistic : TimeSpanSleepWithNormStatisticBase
    {
        public TotalSleepStatistic(string text, TimeSpan innerValue, int currentAge, bool withColorBadges = false, ICommand tapCommand = null, SleepNormDb currentNorm = null) : base(
            text, innerValue, currentAge, currentNorm, withColorBadges)
        {
            Command = tapCommand;
        }

        protected override double? MinimumDurationInMinutes
        {
            get
            {
                var dayMinimum = SleepNorm?.DaySleepDurationMin;
                var nightSleepMinimum = SleepNorm?.NightSleepDurationMin;

                // Day and night minimums are summed, e.g. 180 + 600 = 780 minutes; if either is
                // missing the whole bound is null.
                return dayMinimum != null && nightSleepMinimum != null
                    ? dayMinimum + (double) nightSleepMinimum
                    : (double?) null;
            }
        }

        protected override double? MaximumDurationInMinutes
        {
            get
            {
                var dayMaximum = SleepNorm?.DaySleepDurationMax;
                var nightSleepMaximum = SleepNorm?.NightSleepDurationMax;

                // Same sum rule for the maximum, e.g. 240 + 660 = 900 minutes.
                return dayMaximum != null && nightSleepMaximum != null
                    ? dayMaximum + (double) nightSleepMaximum
                    : null;
            }
        }
    }
}
