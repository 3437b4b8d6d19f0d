using System;

using GallaNix.Areas.SleepStats.Models.Stats.Base;
using GallaNix.DAL.Models.Norms;
using GallaNix.Resources;

using Xamarin.Forms;

namespace GallaNix.Areas.SleepStats.Models.Stats
{
    /// <summary>
    /// Total wake duration checked against the norm's wake range in minutes.
    /// </summary>
    public sealed class TotalWakeStatistic : TimeSpanSleepWithNormStatisticBase
    {
        public TotalWakeStatistic(string text, TimeSpan innerValue, SleepNormDb norm, int currentAge, bool withColorBadges = false) :
            base(text, innerValue, currentAge, norm, withColorBadges)
        {

        }

        protected override double? MinimumDurationInMinutes
        {
            get
            {
                var minValue = SleepNorm?.WakeDurationMin;

                // Null when no norm is given, so the lower wake limit is skipped.
                return minValue != null ? (double?) minValue : null;
            }
        }

        protected override double? MaximumDurationInMinutes
        {
            get
            {
                var maxValue = SleepNorm?.WakeDurationMax;

                // Null when no norm is given; the upper bound is read independently of the lower
                // one.
                return maxValue != null ? (double?) maxValue : null;
            }
        }
    }
}
