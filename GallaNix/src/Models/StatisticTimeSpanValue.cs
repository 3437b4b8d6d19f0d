using System;
using GallaNix.Areas.SleepStats.Models.Stats.Base;

namespace GallaNix.Models
{
    /// <summary>
    /// A duration or time of day; negative for a difference between two days.
    /// </summary>
    public sealed class StatisticTimeSpanValue : StatisticValueBase
    {
        public StatisticTimeSpanValue(TimeSpan value, IndicatorColorType colorType)
            : base(colorType)
        {
            Value = value;
        }

        public TimeSpan Value { get; }
    }
}
