using GallaNix.Areas.SleepStats.Models.ShortReview;
using System;
using System.Collections.Generic;
using GallaNix.Areas.SleepList.Models;
using GallaNix.Areas.SleepStats.Models.Stats.Base;
using GallaNix.DAL.Models.Norms;

namespace GallaNix.Infrastructure.Services
{
    public interface IStatisticFacade
    {
        StatsShortReviewRow GetStatsShortReviewRow(IDictionary<DateTime, IDurationItem[]> itemsToCompare, Func<IDurationItem[], int, SleepNormDb, ISleepStatistic> calculateDelegate, string header);
    }
}
