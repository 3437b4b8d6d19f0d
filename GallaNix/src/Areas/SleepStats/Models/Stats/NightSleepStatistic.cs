using System;

using GallaNix.Areas.SleepStats.Models.Stats.Base;
using GallaNix.DAL.Models.Norms;
using GallaNix.Resources;

using Xamarin.Forms;

namespace GallaNix.Areas.SleepStats.Models.Stats
{
    /// <summary>
    /// Night sleep duration checked against the norm's night sleep range, both bounds in minutes.
    /// </summary>
    public sealed class NightSleepStatistic : TimeSpanSleepWithNormStatisticBase
    {
        public NightSleepStatistic(string text, TimeSpan innerValue, int currentAge, bool withColorBadges = false, SleepNormDb currentNorm = null) : base(text, innerValue, currentAge, currentNorm, withColorBadges)
        {
        }

        protected override double? MinimumDurationInMinutes
        {
            get
            {
                var minimumDuration = SleepNorm?.NightSleepDurationMin;

                // Null when the norm or its bound is missing, so no lower limit is checked.
                return minimumDuration != null ? (double?) minimumDuration : null;
            }
        }

        protected override double? MaximumDurationInMinutes
        {
            get
            {
                var maximumDuration = SleepNorm?.NightSleepDurationMax;

                // Same null rule as the minimum; the two bounds are read independently.
                return maximumDuration != null ? (double?) maximumDuration : null;
            }
        }
    }
}
