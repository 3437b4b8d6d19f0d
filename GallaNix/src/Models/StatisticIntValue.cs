using GallaNix.Areas.SleepStats.Models.Stats.Base;

namespace GallaNix.Models
{
    public sealed class StatisticIntValue : StatisticValueBase
    {
        public StatisticIntValue(int value, IndicatorColorType colorType)
            : base(colorType)
        {
            Value = value;
        }

        public int Value { get; }
    }
}
