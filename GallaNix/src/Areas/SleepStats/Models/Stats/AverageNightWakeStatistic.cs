using System;

using GallaNix.Areas.SleepStats.Models.Stats.Base;
using GallaNix.Resources;

using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace GallaNix.Areas.SleepStats.Models.Stats
{
    /// <summary>
    /// Time-based average night wake figure; displayed as is, with no norm comparison.
    /// </summary>
    public sealed class AverageNightWakeStatistic : TimeSpanSleepStatisticBase
    {
        public AverageNightWakeStatistic(string text, TimeSpan innerValue) : base(text, innerValue)
        {
        }
    }
}
