using GallaNix.Models;
using System;

namespace GallaNix.Areas.SleepStats.Models.ShortReview
{
    public sealed class WeekReviewChartData
    {
        public DateTime Date { get; set; }
        /// <summary>
        /// Null means the day has no value to plot.
        /// </summary>
        public int? Value { get; set; }
        public StatisticValueBase RawData { get; set; }

        public WeekReviewChartData()
        {
        }
    }
}
