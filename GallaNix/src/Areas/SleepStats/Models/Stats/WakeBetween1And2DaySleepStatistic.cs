using GallaNix.Areas.SleepStats.Models.Stats.Base;
using System;

namespace GallaNix.Areas.SleepStats.Models.Stats
{
    /// <summary>
    /// Holds a plain TimeSpan value with no norm, so it never shows a colour badge.
    /// </summary>
    public sealed class WakeBetween1And2DaySleepStatistic : TimeSpanSleepStatisticBase
    {
        public WakeBetween1And2DaySleepStatistic(string text, TimeSpan innerValue) : base(text, innerValue)
        {
        }
    }
}
