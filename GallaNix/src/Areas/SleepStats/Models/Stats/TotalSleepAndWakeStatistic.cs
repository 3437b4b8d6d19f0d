using System;

using GallaNix.Areas.SleepStats.Models.Stats.Base;
using GallaNix.Resources;

using Xamarin.Forms;

namespace GallaNix.Areas.SleepStats.Models.Stats
{
    /// <summary>
    /// Time-based combined sleep and wake figure; no norm range applies.
    /// </summary>
    public sealed class TotalSleepAndWakeStatistic : TimeSpanSleepStatisticBase
    {
        public TotalSleepAndWakeStatistic(string text, TimeSpan innerValue) : base(text, innerValue)
        {
        }
    }
}
