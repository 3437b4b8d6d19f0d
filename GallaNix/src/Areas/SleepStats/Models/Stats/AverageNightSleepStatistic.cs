using System;

using GallaNix.Areas.SleepStats.Models.Stats.Base;
using GallaNix.Resources;

using Xamarin.Forms;

namespace GallaNix.Areas.SleepStats.Models.Stats
{
    /// <summary>
    /// Time-based average night sleep figure; no age norm range applies here.
    /// </summary>
    public sealed class AverageNightSleepStatistic : TimeSpanSleepStatisticBase
    {
        public AverageNightSleepStatistic(string text, TimeSpan innerValue) : base(text, innerValue)
        {
        }
    }
}
