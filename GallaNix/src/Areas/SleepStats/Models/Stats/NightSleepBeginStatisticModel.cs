using System;

using GallaNix.Areas.SleepStats.Models.Stats.Base;
using GallaNix.Resources;

using Xamarin.Forms;

namespace GallaNix.Areas.SleepStats.Models.Stats
{
    /// <summary>
    /// Time-based night sleep start figure; it has no norm range attached.
    /// </summary>
    public sealed class NightSleepBeginStatisticModel : TimeSpanSleepStatisticBase
    {
        public NightSleepBeginStatisticModel(string text, TimeSpan innerValue) : base(text, innerValue)
        {
        }
    }
}
