using System;
using GallaNix.Models;

namespace GallaNix.Areas.SleepList.Controls
{
    /// <summary>
    /// One day's cell of the statistic info dialog: its value and, for the days next to the
    /// current one, the current day's value minus this day's (Comparsion).
    /// </summary>
    public sealed class SleepListStatsInfoDialogCellModel
    {
        public StatisticValueBase Value { get; set; }

        public DateTime Date { get; set; }

        public string DateString { get; set; }

        public StatisticValueBase Comparsion { get; set; }
    }
}
