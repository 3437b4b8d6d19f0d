using Xamarin.Core.Interfaces;

namespace GallaNix.Areas.SleepStats.Models.Stats.Base
{
    /// <summary>
    /// Shows two statistics side by side as one list row.
    /// </summary>
    public sealed class DoubleSleepStatisticContainer : IUiListItem
    {
        public DoubleSleepStatisticContainer(ISleepStatistic leftStats, ISleepStatistic rightStats)
        {
            LeftStats = leftStats;
            RightStats = rightStats;
        }

        public ISleepStatistic LeftStats { get; }
        public ISleepStatistic RightStats { get; }

        public bool IsFirst { get; set; }
        public bool IsLast { get; set; }
    }
}
