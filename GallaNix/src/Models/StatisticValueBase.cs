using System;
using GallaNix.Areas.SleepStats.Models.Stats.Base;

namespace GallaNix.Models
{
    /// <summary>
    /// Value of one statistic for one day (or an average/median), with its norm badge.
    /// </summary>
    public abstract class StatisticValueBase
    {
        protected StatisticValueBase(IndicatorColorType colorType)
        {
            ColorType = colorType;
        }

        public IndicatorColorType ColorType { get; }

        public DateTime Date { get; set; }
    }
}
