/*
 * Builds, for each day in the input range, a collection of sleep and wake diagram segments from
 * the duration items grouped by date. Intervals that cross midnight are split into an evening part
 * ending at 23:59:59 and a morning part starting at 00:00. Open intervals are extended to the
 * current time only when they began today or yesterday. When requested, event times from the sleep
 * facade are attached to sleep segments. A final pass drops segments that repeat an earlier one's
 * start and end hour and minute. Test must create a day's entry before AddSegmentDataToResult
 * indexes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GallaNix.Areas.SleepList.Models;
using GallaNix.Areas.SleepStats.Models.Diagram;
using GallaNix.DAL.Models.Events;
using GallaNix.Infrastructure.Services;
using Xamarin.Core.Infrastructure.Container;

namespace GallaNix.Areas.SleepStats.Infrastructure
{
    /// <summary>
    /// Получает данные для отображения диаграмы сна за каждый из дней.
    /// </summary>
    public static class DiagramHelper
    {
        /// <summary>
        /// Получить информация для отображения различных сегментов диаграммы.
        /// </summary>
        /// <param name="datesWithDurations">
        /// Период перебора дат.
        /// Период содержит данные о сне/пробуждении за каждый из дней тоже.
        /// </param>
        /// <param name="withEvents">Включить события.</param>
        public static IDictionary<DateTime, SleepDayDiagramSegmentsCollection> GetDiagramData(
            IReadOnlyDictionary<DateTime, IDurationItem[]> datesWithDurations, bool withEvents = false)
        {
            var result = new Dictionary<DateTime, SleepDayDiagramSegmentsCollection>();
            // The range comes from the first and last enumerated keys, so the input must enumerate
            // in date order. An empty dictionary makes First throw.
            var startDate = datesWithDurations.First().Key;
            var endDate = datesWithDurations.Last().Key;
            var sleepFacade = FastContainer.Resolve<ISleepFacade>();

            // Every calendar day between the bounds is visited. Each of those days must be a key
            // in the input, because the indexer on the next lines throws for a missing key.
            for (var date = startDate; date <= endDate; date = date.AddDays(1))
            {
                if (!result.ContainsKey(date))
                {
                    result.Add(date, new SleepDayDiagramSegmentsCollection(date));
                }

                // Items of one day are processed from the latest start to the earliest.
                foreach (var sleepListItem in (from st in datesWithDurations[date]
                    orderby st.StartTime descending
                    select st))
                {
                    #region Добавлние сегментов сна

                    // An item's start day may differ from the loop date, so its entry is created
                    // before any segment is added to it.
                    Test(result, sleepListItem.StartTime.Date);

                    if (sleepListItem.EndTime.HasValue)
                    {
                        if (sleepListItem.StartTime.Date == sleepListItem.EndTime.Value.Date)
                        {
                            SleepDayDiagramSegment sleepDayDiagramSegment;
                            // Sleep items become sleep segments carrying the item's Id and IsNight
                            // flag. Every other item becomes a wake segment.
                            if (sleepListItem is ISleep)
                            {
                                sleepDayDiagramSegment = new SleepDayDiagramSleep(sleepListItem.Id,
                                    sleepListItem.StartTime,
                                    sleepListItem.EndTime.Value, sleepListItem.IsNight);
                            }
                            else
                            {
                                sleepDayDiagramSegment = new SleepDayDiagramWake(sleepListItem.StartTime,
                                    sleepListItem.EndTime.Value);
                            }

                            AddSegmentDataToResult(result, sleepListItem.StartTime.Date, sleepDayDiagramSegment);
                        }
                        else
                        {
                            // The interval crosses midnight and is split at it. For example, 22:30
                            // to 06:15 the next day gives 22:30–23:59:59 on the start day and
                            // 00:00–06:15 on the following day.
                            Test(result, sleepListItem.StartTime.AddDays(1).Date);

                            SleepDayDiagramSegment firstDaySleepDayDiagramSegment;
                            SleepDayDiagramSegment secondDaySleepDayDiagramSegment;
                            if (sleepListItem is ISleep)
                            {
                                firstDaySleepDayDiagramSegment = new SleepDayDiagramSleep(sleepListItem.Id,
                                    sleepListItem.StartTime,
                                    new DateTime(sleepListItem.StartTime.Year, sleepListItem.StartTime.Month,
                                        sleepListItem.StartTime.Day, 23, 59, 59), sleepListItem.IsNight);
                                secondDaySleepDayDiagramSegment = new SleepDayDiagramSleep(sleepListItem.Id,
                                    new DateTime(sleepListItem.EndTime.Value.Year, sleepListItem.EndTime.Value.Month,
                                        sleepListItem.EndTime.Value.Day), sleepListItem.EndTime.Value,
                                    sleepListItem.IsNight);
                            }
                            else
                            {
                                firstDaySleepDayDiagramSegment = new SleepDayDiagramWake(sleepListItem.StartTime,
                                    new DateTime(sleepListItem.StartTime.Year, sleepListItem.StartTime.Month,
                                        sleepListItem.StartTime.Day, 23, 59, 59));
                                secondDaySleepDayDiagramSegment =
                                    new SleepDayDiagramWake(
                                        new DateTime(sleepListItem.EndTime.Value.Year, sleepListItem.EndTime.Value.Month,
                                            sleepListItem.EndTime.Value.Day), sleepListItem.EndTime.Value);
                            }

                            AddSegmentDataToResult(result, sleepListItem.StartTime.Date, firstDaySleepDayDiagramSegment);
                            AddSegmentDataToResult(result, sleepListItem.StartTime.AddDays(1).Date, secondDaySleepDayDiagramSegment);
                        }
                    }
                    else if (sleepListItem.StartTime.Date == DateTime.Today)
                    {
                        if (sleepListItem is ISleep)
                        {
                            var sleep = new SleepDayDiagramSleep(sleepListItem.Id, sleepListItem.StartTime,
                                DateTime.Now, sleepListItem.IsNight);
                            AddSegmentDataToResult(result, sleepListItem.StartTime.Date, sleep);
                        }
                        else
                        {
                            var wake = new SleepDayDiagramWake(sleepListItem.StartTime, DateTime.Now);
                            AddSegmentDataToResult(result, sleepListItem.StartTime.Date, wake);
                        }
                    }
                    else if (sleepListItem.StartTime.AddDays(1).Date == DateTime.Today)
                    {
                        var key = sleepListItem.StartTime.AddDays(1).Date;
                        if (sleepListItem is ISleep)
                        {
                            var part = new SleepDayDiagramSleep(sleepListItem.Id, sleepListItem.StartTime,
                                new DateTime(sleepListItem.StartTime.Year, sleepListItem.StartTime.Month,
                                    sleepListItem.StartTime.Day, 23, 59, 59), sleepListItem.IsNight);
                            AddSegmentDataToResult(result, sleepListItem.StartTime.Date, part);
                        }
                        else
                        {
                            var part = new SleepDayDiagramWake(sleepListItem.StartTime,
                                new DateTime(sleepListItem.StartTime.Year, sleepListItem.StartTime.Month,
                                    sleepListItem.StartTime.Day, 23, 59, 59));
                            AddSegmentDataToResult(result, sleepListItem.StartTime.Date, part);
                        }

                        Test(result, key);

                        if (sleepListItem is ISleep)
                        {
                            var add = new SleepDayDiagramSleep(sleepListItem.Id, new DateTime(key.Year, key.Month, key.Day),
                                DateTime.Now, sleepListItem.IsNight);
                            AddSegmentDataToResult(result, key, add);
                        }
                        else
                        {
                            var age = new SleepDayDiagramWake(new DateTime(key.Year, key.Month, key.Day), DateTime.Now);
                            AddSegmentDataToResult(result, key, age);
                        }
                    }

                    #endregion

                    #region Добавление событий
                    // Events are attached only when withEvents is true. Otherwise the next item is
                    // processed.
                    if (!withEvents)
                    {
                        continue;
                    }

                    switch (sleepListItem)
                    {
                        // Пробуждений не рассматриваем.
                        case ISleep sleep:
                        {
                            var sleepEvents = sleepFacade.GetFoodsBySleep(sleep.Id);

                            // A null or empty result means this sleep gets no events, and its
                            // segments keep whatever Events value they already had.
                            if (sleepEvents is null || !sleepEvents.Any())
                            {
                                break;
                            }

                            // Collects every sleep segment with this sleep's Id across all days.
                            // This includes both halves of a sleep split at midnight.
                            var diagramSleeps = (from x in result
                                    from d in x.Value.Segments
                                    where d is SleepDayDiagramSleep
                                    let s = (SleepDayDiagramSleep) d
                                    where s.Id == sleep.Id
                                    select (SleepDayDiagramSleep) d)
                                .ToArray();

                            foreach (var diagramSleep in diagramSleeps)
                            {
                                // A night sleep's segment keeps only events dated on the segment's
                                // end day. For a night sleep split into 22:00–23:59:59 on day 1
                                // and 00:00–07:00 on day 2, an event at 02:30 on day 2 lands only
                                // on the second piece. Other sleeps receive every event. Only the
                                // time of day is stored.
                                if (diagramSleep.IsNight)
                                {
                                    diagramSleep.Events = (from s in sleepEvents
                                        where s.StartDate.Date == diagramSleep.EndDate.Date
                                        select s.StartDate.TimeOfDay).ToArray();
                                }
                                else
                                {
                                    diagramSleep.Events = (from s in sleepEvents
                                        select s.StartDate.TimeOfDay).ToArray();
                                }
                            }

                            break;
                        }
                    }

                    #endregion
                }
            }

            // Rebuilds each day's list, keeping the first segment for each combination of start
            // and end hour and minute.
            foreach (var kv in result)
            {
                var segments = kv.Value.Segments.ToArray();

                kv.Value.Segments.Clear();

                foreach (var originalSegment in segments)
                {
                    // Seconds are ignored, so 23:59:59 and 23:59:00 count as the same end.
                    // Segments with equal times but different kinds are also treated as
                    // duplicates, and the later one is dropped.
                    if (kv.Value.Segments.FirstOrDefault(x =>
                        x.StartDate.Hour == originalSegment.StartDate.Hour &&
                        x.StartDate.Minute == originalSegment.StartDate.Minute &&
                        x.EndDate.Hour == originalSegment.EndDate.Hour &&
                        x.EndDate.Minute == originalSegment.EndDate.Minute) is null)
                    {
                        kv.Value.Segments.Add(originalSegment);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Adds an empty collection for the key when it is absent. An existing entry and its
        /// segments are left untouched.
        /// </summary>
        private static void Test(IDictionary<DateTime, SleepDayDiagramSegmentsCollection> result, DateTime key)
        {
            if (!result.ContainsKey(key))
            {
                result.Add(key, new SleepDayDiagramSegmentsCollection(key));
            }
        }

        /// <summary>
        /// The indexer throws if the key was never added, which is why callers run Test first. A
        /// segment already found by the collection's Contains is not added again.
        /// </summary>
        private static void AddSegmentDataToResult(IReadOnlyDictionary<DateTime, SleepDayDiagramSegmentsCollection> result,
            DateTime key, SleepDayDiagramSegment sleepDayDiagramSegment)
        {
            if (!result[key].Segments.Contains(sleepDayDiagramSegment))
            {
                result[key].Segments.Add(sleepDayDiagramSegment);
            }
        }
    }
}
