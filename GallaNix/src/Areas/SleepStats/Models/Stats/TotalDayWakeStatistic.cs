using System;

using GallaNix.Areas.SleepStats.Models.Stats.Base;
using GallaNix.Resources;

using Xamarin.Forms;

namespace GallaNix.Areas.SleepStats.Models.Stats
{
    /// <summary>
    /// Time-based total day wake figure, with no norm check.
    /// </summary>
    public sealed class TotalDayWakeStatistic : TimeSpanSleepStatisticBase
    {
        public TotalDayWakeStatistic(string text, TimeSpan innerValue) : base(text, innerValue)
        {
        }
    }
}
