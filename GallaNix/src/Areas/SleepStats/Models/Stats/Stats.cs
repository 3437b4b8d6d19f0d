/*
 * Two sealed night-count statistics that add nothing to IntSleepStatisticBase and differ only by
 * type.
 */
using GallaNix.Areas.SleepStats.Models.Stats.Base;

namespace GallaNix.Areas.SleepStats.Models.Stats
{
    /// <summary>
    /// Кол-во событий ночью
    /// </summary>
    public sealed class NightEventsCountStatistic : IntSleepStatisticBase
    {
        /// <summary>
        /// Passes the text and count unchanged to the base constructor.
        /// </summary>
        public NightEventsCountStatistic(string text, int innerValue)
            : base(text, innerValue)
        {
        }
    }

    /// <summary>
    /// Кол-во снов ночью
    /// </summary>
    public sealed class NightSleepCountStatistic : IntSleepStatisticBase
    {
        /// <summary>
        /// Built the same way as the events statistic, so only the type tells a sleep count from an
        /// event count.
        /// </summary>
        public NightSleepCountStatistic(string text, int innerValue)
            : base(text, innerValue)
        {
        }
    }
}
