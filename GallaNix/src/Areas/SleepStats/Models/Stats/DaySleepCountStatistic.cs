using GallaNix.Areas.SleepStats.Models.Stats.Base;
using GallaNix.DAL.Models.Norms;
using GallaNix.Resources;

using Xamarin.Forms;

namespace GallaNix.Areas.SleepStats.Models.Stats
{
    /// <summary>
    /// Count of day sleeps, checked against the day sleep count range of the current norm.
    /// </summary>
    public sealed class DaySleepCountStatistic : IntSleepStatisticWithNormBase
    {
        public DaySleepCountStatistic(string text, int innerValue, int currentAge, bool withColorBadges = false, SleepNormDb currentNorm = null) : base(text, innerValue, currentAge, currentNorm, withColorBadges)
        {
        }

        /// <summary>
        /// Null when no norm is given, so the base class has no lower bound to compare.
        /// </summary>
        protected override int? MinValue => SleepNorm?.DaySleepCountMin;

        protected override int? MaxValue => SleepNorm?.DaySleepCountMax;
    }
}
