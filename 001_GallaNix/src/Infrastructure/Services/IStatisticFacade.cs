using GallaNix.Areas.SleepList.Models;
using GallaNix.Areas.SleepStats.Models.ShortReview;
using GallaNix.Areas.SleepStats.Models.Stats.Base;
using GallaNix.DAL.Models.Norms;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Infrastructure.Settings;
using GallaNix.Models;
using System.Collections.Generic;
using System.Linq;
using System;

namespace GallaNix.Infrastructure.Services
{
    public interface IStatisticFacade
    {
        StatsShortReviewRow GetStatsShortReviewRow( IDictionary<DateTime, IDurationItem[]> itemsToCompare, Func<IDurationItem[], int, SleepNormDb, ISleepStatistic> calculateDelegate, string header);
    }
}
