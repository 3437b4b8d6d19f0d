using System;
using System.Collections.Generic;
using System.Linq;
using GallaNix.Areas.SleepList.Models;
using GallaNix.Areas.SleepStats.Models.ShortReview;
using GallaNix.Areas.SleepStats.Models.Stats.Base;
using GallaNix.DAL.Models.Norms;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Infrastructure.Settings;
using GallaNix.Models;

namespace GallaNix.Infrastructure.Services
{
    /// <summary>
    /// Builds per-day sleep statistics for the selected child and reduces them to a median, with
    /// norms chosen by the child's age in months on each date.
    /// </summary>
    public sealed class StatisticFacade : IStatisticFacade
    {
        private readonly ICacheService _cacheService;
        private readonly ISleepNormsFacade _normsFacade;

        #region GetStatsShortReviewRow

        /// <summary>
        /// Produces one statistic per dictionary entry in enumeration order, so the row has exactly
        /// as many values as itemsToCompare has keys.
        /// </summary>
        public StatsShortReviewRow GetStatsShortReviewRow(
            IDictionary<DateTime, IDurationItem[]> itemsToCompare,
            Func<IDurationItem[], int, SleepNormDb, ISleepStatistic> calculateDelegate,
            string header)
        {
            List<StatisticValueBase> statistics = new List<StatisticValueBase>(7);

            int? lastAgeInMonth = null;
            SleepNormDb? foundNorm = null;

            // ElementAt on a dictionary walks the enumeration each time, so this loop is quadratic
            // in the number of days; fine for a week-sized row.
            for (int i = 0; i < itemsToCompare.Count; i++)
            {
                (DateTime key, IDurationItem[] value) = itemsToCompare.ElementAt(i);
                DateTime date = key;

                IDurationItem[] items = value;

                // Age is taken per date, not per row, so a row spanning a month boundary can use
                // two different norms.
                int ageInMonth = AgeHelper.GetAgeInMonth(_cacheService.SelectedChild.Birthday, date);
                if (SleepTableStatsSettings.ShowSleepIndicatorsOnStats)
                {
                    // The norm is looked up again only when the age in months changes, so
                    // consecutive days of the same age share one lookup.
                    if (foundNorm == null || lastAgeInMonth != ageInMonth)
                    {
                        foundNorm = _normsFacade.GetNormForDate(date);
                    }

                    lastAgeInMonth = ageInMonth;
                }

                // When indicators are hidden, foundNorm stays null and the delegate must accept a
                // null norm.
                var statisticValue = calculateDelegate(items, ageInMonth, foundNorm);

                if (statisticValue?.Value != null)
                {
                    switch (statisticValue.Value)
                    {
                        case StatisticTimeSpanValue timeValue:
                            // A fresh value is built rather than reusing the delegate's instance,
                            // so the stored Date does not leak back into the returned statistic.
                            statistics.Add(new StatisticTimeSpanValue(timeValue.Value, statisticValue.Value.ColorType)
                            {
                                Date = date
                            });
                            break;
                        case StatisticIntValue intValue:
                            statistics.Add(new StatisticIntValue(intValue.Value, statisticValue.Value.ColorType)
                            {
                                Date = date
                            });
                            break;
                    }
                }
                else
                {
                    // Days with no result still get a placeholder, keeping one cell per day in the
                    // row.
                    statistics.Add(new StatisticZeroValue()
                    {
                        Date = date
                    });
                }
            }

            StatisticValueBase? median = null;
            if (SleepTableStatsSettings.IsWeekStatsVisible)
            {
                // Zero placeholders are ignored by the median, so empty days do not pull it toward
                // zero.
                median = GetMedianStatsValue(statistics);
            }

            return new StatsShortReviewRow(header, statistics, median);
        }

        #endregion

        public StatisticFacade(ICacheService cacheService, ISleepNormsFacade normsFacade)
        {
            _cacheService = cacheService;
            _normsFacade = normsFacade;
        }

        private static IList<StatisticValueBase> GetStatisticsValue(IEnumerable<ISleepStatistic?> statistic)
        {
            var result = new List<StatisticValueBase>();

            foreach (ISleepStatistic? item in statistic)
            {
                if (item == null)
                {
                    result.Add(new StatisticZeroValue());
                }
                else
                {
                    // Writes the date onto the statistic's own value object, so the caller's
                    // instance is modified.
                    item.Value.Date = item.Date;
                    result.Add(item.Value);
                }
            }

            return result;
        }

        /// <summary>
        /// Averages only the non-null statistics; the type of the first matching kind decides the
        /// result type.
        /// </summary>
        private static StatisticValueBase GetAverageStatsValue(IEnumerable<ISleepStatistic?> statistic)
        {
            var array = statistic.Where(x => x != null).ToArray();
            // The divisor counts every non-null statistic, including ones of the other value kind,
            // so mixed input lowers the average.
            int summCount = array.Length;

            if (array.Any(x => x.Value is StatisticTimeSpanValue))
            {
                double sum = 0;
                foreach (ISleepStatistic? item in array)
                {
                    if (item.Value is StatisticTimeSpanValue sleepTimeStats)
                    {
                        sum += sleepTimeStats.Value.TotalMinutes;
                    }
                }

                // Example: 90, 120 and 150 minutes give TimeSpan of 120 minutes.
                return new StatisticTimeSpanValue(TimeSpan.FromMinutes(sum / summCount),
                    IndicatorColorType.NoIndicator);
            }
            else if (array.Any(x => x.Value is StatisticIntValue))
            {
                int sum = 0;
                foreach (ISleepStatistic? item in array)
                {
                    if (item.Value is StatisticIntValue intStatValue)
                    {
                        sum += intStatValue.Value;
                    }
                }

                // Integer division truncates: counts 3, 4 and 4 give 3, not 3.67.
                return new StatisticIntValue(sum / summCount, IndicatorColorType.NoIndicator);
            }

            return new StatisticZeroValue();
        }

        private static StatisticValueBase GetMedianStatsValue(IEnumerable<StatisticValueBase> statistics)
        {
            var array = statistics.Where(x => x != null).ToArray();

            // Time-span values take precedence; int values are used only when no time span is
            // present.
            if (array.Any(x => x is StatisticTimeSpanValue))
            {
                return new StatisticTimeSpanValue(SleepStatsHelper.GetMedianTimeSpanValue(
                        array.Where(x => x is StatisticTimeSpanValue)
                            .Select(x => ((StatisticTimeSpanValue)x).Value)
                            .ToArray()),
                    IndicatorColorType.NoIndicator);
            }

            if (array.Any(x => x is StatisticIntValue))
            {
                return new StatisticIntValue(SleepStatsHelper.GetMedianIntValue(
                        array.Where(x => x is StatisticIntValue)
                            .Select(x => ((StatisticIntValue)x).Value)
                            .ToArray()),
                    IndicatorColorType.NoIndicator);
            }

            // With no typed values at all, the median is a zero placeholder rather than null.
            return new StatisticZeroValue();
        }
    }
}
