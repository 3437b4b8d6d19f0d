using System;

namespace GallaNix.Areas.SleepStats.Models.Stats.Base
{
    public abstract class TimeSpanSleepStatisticBase : SleepStatisticBase<TimeSpan>
    {
        /// <summary>
        /// Age is fixed at 0 and badges are off, so BadgeType stays NoIndicator.
        /// </summary>
        protected TimeSpanSleepStatisticBase(string text, TimeSpan innerValue) : base(text, innerValue, 0, default)
        {
        }
    }
}
