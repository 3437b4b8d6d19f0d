using System;

using GallaNix.Areas.SleepStats.Models.Stats.Base;
using GallaNix.Resources;

using Xamarin.Forms;

namespace GallaNix.Areas.SleepStats.Models.Stats
{
    /// <summary>
    /// Time-based total night wake figure, with no norm check.
    /// </summary>
    public sealed class TotalNightWakeStatistic : TimeSpanSleepStatisticBase
    {
        public TotalNightWakeStatistic(string text, TimeSpan innerValue) : base(text, innerValue)
        {
        }
    }
}
