using System;

using GallaNix.Areas.SleepStats.Models.Stats.Base;
using GallaNix.Resources;

using Xamarin.Forms;

namespace GallaNix.Areas.SleepStats.Models.Stats
{
    /// <summary>
    /// Time-based average day sleep figure; it has no age norm, so no colour badge.
    /// </summary>
    public sealed class AverageDaySleepStatisticModel : TimeSpanSleepStatisticBase
    {
        public AverageDaySleepStatisticModel(string text, TimeSpan innerValue) : base(text, innerValue)
        {
        }
    }
}
