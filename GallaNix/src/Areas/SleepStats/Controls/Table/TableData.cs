using GallaNix.Areas.SleepStats.Models.ShortReview;
using System.Collections.Generic;

namespace GallaNix.Areas.SleepStats.Controls.Table
{
  /// <summary>
  /// Rows starts null; callers must assign a list before the table reads it.
  /// </summary>
  public sealed class TableData
  {
    public List<StatsShortReviewRow> Rows { get; set; }
    public TableData()
    {
    }
  }
}
