using GallaNix.Areas.SleepStats.Models.Stats.Base;

namespace GallaNix.Models
{
    /// <summary>
    /// No data (or no difference) for a day.
    /// </summary>
    public sealed class StatisticZeroValue : StatisticValueBase
    {
        public StatisticZeroValue()
            : base(IndicatorColorType.NoIndicator)
        {
        }
    }
}
