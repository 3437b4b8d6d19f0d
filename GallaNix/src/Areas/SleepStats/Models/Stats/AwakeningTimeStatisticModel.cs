using System;

using GallaNix.Areas.SleepStats.Models.Stats.Base;
using GallaNix.Resources;

using Xamarin.Forms;

namespace GallaNix.Areas.SleepStats.Models.Stats
{
    /// <summary>
    /// Time-based awakening time figure; it carries no minimum or maximum norm.
    /// </summary>
    public sealed class AwakeningTimeStatisticModel : TimeSpanSleepStatisticBase
    {
        public AwakeningTimeStatisticModel(string text, TimeSpan innerValue) : base(text, innerValue)
        {
        }
    }
}
