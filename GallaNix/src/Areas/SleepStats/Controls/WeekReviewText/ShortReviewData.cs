using System;
using System.Collections.Generic;
using GallaNix.Areas.SleepStats.Models.ShortReview;

namespace GallaNix.Areas.SleepStats.Controls.WeekReviewText
{
    /// <summary>
    /// Summary data for one week: its dates and the rows to show.
    /// </summary>
    public sealed class ShortReviewData
    {
        public DateTime[] Dates { get; set; }
        public List<StatsShortReviewRow> Rows { get; set; }
    }
}
