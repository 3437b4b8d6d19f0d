using System;

using GallaNix.Areas.SleepStats.Models.Stats.Base;
using GallaNix.Resources;

using Xamarin.Forms;

namespace GallaNix.Areas.SleepStats.Models.Stats
{
    /// <summary>
    /// Time-based average day wake figure, shown without any age norm check.
    /// </summary>
    public sealed class AverageDayWakeStatistic : TimeSpanSleepStatisticBase
    {
        public AverageDayWakeStatistic(string text, TimeSpan innerValue) : base(text, innerValue)
        {
        }
    }
}
