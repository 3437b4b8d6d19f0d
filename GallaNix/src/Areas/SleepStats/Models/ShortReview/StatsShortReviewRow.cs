/*
 * Holds one review row as an immutable record: a header label, the statistic values shown in its
 * chart, and one median value.
 */
using System.Collections.Generic;
using GallaNix.Models;

namespace GallaNix.Areas.SleepStats.Models.ShortReview;

public sealed record StatsShortReviewRow
{
    public StatsShortReviewRow(string header, 
        IList<StatisticValueBase> values, StatisticValueBase medianValue)
    {
        Header = header;
        // The list is stored as given, not copied, so later changes by the caller show through
        // ChartData.
        ChartData = values;
        MedianValue = medianValue;
    }

    public string Header { get; }

    public IList<StatisticValueBase> ChartData { get; }

    public StatisticValueBase MedianValue { get; }
}
