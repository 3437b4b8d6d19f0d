using System;

using GallaNix.Areas.SleepStats.Models.Stats.Base;
using GallaNix.DAL.Models.Norms;
using GallaNix.Resources;

using Xamarin.Forms;

namespace GallaNix.Areas.SleepStats.Models.Stats
{
    /// <summary>
    /// Day sleep duration checked against the norm's day sleep range in minutes.
    /// </summary>
    public sealed class DaySleepStatistic : TimeSpanSleepWithNormStatisticBase
    {
        public DaySleepStatistic(string text, TimeSpan innerValue, int currentAge, bool withColorBadges = false, SleepNormDb currentNorm = null) : base(text, innerValue, currentAge, currentNorm, withColorBadges)
        {
        }

        /// <summary>
        /// Both bounds fall back to null together when no norm is given.
        /// </summary>
        protected override double? MinimumDurationInMinutes => SleepNorm?.DaySleepDurationMin;

        protected override double? MaximumDurationInMinutes => SleepNorm?.DaySleepDurationMax;
    }
}
