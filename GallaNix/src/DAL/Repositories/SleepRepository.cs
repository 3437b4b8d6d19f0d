using System;
using System.Collections.Generic;
using System.Linq;
using GallaNix.DAL.Base;
using GallaNix.DAL.Models.Sleeps;
using GallaNix.DAL.Repositories.Criterias;
using GallaNix.Infrastructure.Helpers;
using Xamarin.Core.Helpers;
using Xamarin.Core.Infrastructure.Container;
using Xamarin.Core.Interfaces;
using Xamarin.Data.Models;
using SQLite;

namespace GallaNix.DAL.Repositories
{
    /// <summary>
    /// Stores sleep records per child; write errors are reported to the crash tracker and swallowed
    /// rather than rethrown.
    /// </summary>
    public sealed class SleepRepository : BaseRepository, ISleepRepository
    {
        public void AddOrUpdate(SleepItemDb item)
        {
            try
            {
                // A sleep counts as new only when its id is not found; otherwise the stored row is
                // overwritten.
                if (Db.Connection.Find<SleepItemDb>(item.Id) == null)
                    Db.Connection.Insert(item);
                else
                    Db.Connection.Update(item);

                Db.OnDataChanged();
            }
            catch (Exception e)
            {
                FastContainer.TryResolve<ICrashlytics>()?.TrackError(e);
            }
        }

        public void Remove(SleepItemDb sleep)
        {
            try
            {
                if (sleep != null)
                {
                    Db.Connection.Delete(sleep);
                    Db.OnDataChanged();
                }
            }
            catch (Exception e)
            {
                FastContainer.TryResolve<ICrashlytics>()?.TrackError(e);
            }
        }

        public void Remove(int sleepId)
        {
            try
            {
                Db.Connection.Delete<SleepItemDb>(sleepId);
                Db.OnDataChanged();
            }
            catch (Exception e)
            {
                FastContainer.TryResolve<ICrashlytics>()?.TrackError(e);
            }
        }

        public void RemoveSleepsByChildId(int childId)
        {
            try
            {
                Db.Sleeps.Delete(x => x.ChildId == childId);
                Db.OnDataChanged();
            }
            catch (Exception e)
            {
                FastContainer.TryResolve<ICrashlytics>()?.TrackError(e);
            }
        }

        /// <summary>
        /// Получить все сны для указанной даты.
        /// </summary>
        public IEnumerable<SleepItemDb> GetSleepsForDate(DateTime date, int childId)
        {
            // The query covers two calendar days, because a day's night sleep may start after
            // midnight on the following date.
            var min = date.Date;
            // max is 23:59:59 of the next day only when date has no time part, since it is built
            // from date, not min.
            var max = date.AddDays(2).AddSeconds(-1);
            var nextDate = date.AddDays(1);
            
            var searchResult = Db.Sleeps
                .Where(x => x.ChildId == childId)
                .Where(x => (min <= x.StartTime) && (x.StartTime <= max))
                .OrderBy(x => x.StartTime)
                .ToArray();
            
            // The first non-night sleep of each day marks where that day begins; these anchors
            // choose the window below.
            var firstDaySleepInToday = searchResult.FirstOrDefault(x => (x.StartTime.Date == date.Date && !x.IsNight));
            var firstDaySleepInTomorrow = searchResult.FirstOrDefault(x => x.StartTime.Date == nextDate.Date && !x.IsNight);

            var result = new List<SleepItemDb>();
            if(firstDaySleepInToday != null && firstDaySleepInTomorrow != null)
            {
                // With both anchors, the day runs from today's first day sleep up to tomorrow's
                // first one, taking the night between.
                result = searchResult.Where(x => firstDaySleepInToday.StartTime <= x.StartTime && x.StartTime < firstDaySleepInTomorrow.StartTime).ToList();
            }
            else if (firstDaySleepInTomorrow != null)
            {
                // Without today's anchor, everything stored before tomorrow's first day sleep
                // belongs to this date, including early entries of the previous night period.
                result = searchResult.Where(x => x.StartTime < firstDaySleepInTomorrow.StartTime).ToList();
            }
            else if (firstDaySleepInToday != null)
            {
                // Without tomorrow's anchor, night sleeps count when they start after today's
                // first day sleep or, on the next date, before the end of the night there.
                foreach (var item in searchResult)
                {
                    if (item.IsNight)
                    {
                        if (item.StartTime.Date == date.Date)
                        {
                            if (item.StartTime > firstDaySleepInToday.StartTime)
                                result.Add(item);
                        }
                        else if (item.StartTime.Date == nextDate.Date)
                        {
                            var nightTime = new DateTime(nextDate.Year, nextDate.Month, nextDate.Day,
                                NightTimeHelper.NightTimeEnd.Hours, NightTimeHelper.NightTimeEnd.Minutes, 0);
                            if (DateHelper.IsDateIntersected(firstDaySleepInToday.StartTime, nightTime, item.StartTime))
                            {
                                result.Add(item);
                            }
                        }
                    }
                    else if (item.StartTime.Date == date.Date)
                    {
                        result.Add(item);
                    }
                }
            }
            else
            {
                // With no day sleeps at all, the night window runs from NightTimeEnd on this date
                // to NightTimeEnd on the next date; day sleeps still need this calendar date.
                var nightStart = new DateTime(date.Year, date.Month, date.Day,
                    NightTimeHelper.NightTimeEnd.Hours, NightTimeHelper.NightTimeEnd.Minutes, 0);
                var dateNextDate = date.AddDays(1);
                var nightEnd = new DateTime(dateNextDate.Year, dateNextDate.Month, dateNextDate.Day,
                    NightTimeHelper.NightTimeEnd.Hours, NightTimeHelper.NightTimeEnd.Minutes, 0);
                foreach (var item in searchResult)
                {
                    if(item.IsNight)
                    {
                        if (DateHelper.IsDateIntersected(nightStart, nightEnd, item.StartTime))
                            result.Add(item);
                    }
                    else if (item.StartTime.Date == date.Date)
                    {
                        result.Add(item);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Unfiltered sleeps starting from the start of date through the next day, sorted by start
        /// time.
        /// </summary>
        public IReadOnlyList<SleepItemDb> GetAllSleepsBetweenTodayAndTomorrow(DateTime date, int childId)
        {
            var min = date.Date;
            var max = date.AddDays(2).AddSeconds(-1);

            var searchResult = Db.Sleeps
                .Where(x => x.ChildId == childId)
                .Where(x => (min <= x.StartTime) && (x.StartTime <= max))
                .OrderBy(x => x.StartTime).ToArray();
            return searchResult;
        }

        /// <summary>
        /// Получить последний не законченный сон на указанный день
        /// </summary>
        public SleepItemDb GetSleepWithoutEnd(SleepSearchCriteria criteria)
        {
            // A window of one day either side keeps the query small; the final filter still
            // demands a start on criteria.Date itself.
            var min = criteria.Date.AddDays(-1);
            var max = criteria.Date.AddDays(1);
            
            var searchResult = Db.Sleeps.Where(x => x.ChildId == criteria.ChildId).Where(x => (min <= x.StartTime) && (x.StartTime <= max));
            
            // Unless WithFuture is set, sleeps planned after the current local time are ignored.
            if (!criteria.WithFuture)
                searchResult = searchResult.Where(x => x.StartTime <= DateTime.Now);
            
            // LastOrDefault on the unsorted array returns the last open sleep in storage order,
            // not necessarily the latest start.
            return searchResult.ToArray()
                .LastOrDefault(d => d.StartTime.Date == criteria.Date.Date && !d.EndTime.HasValue);
        }

        /// <summary>
        /// Errors are returned in the result rather than reported, and Result stays unset then.
        /// </summary>
        public DbResult<SleepItemDb[]> GetAll(int childId)
        {
            var result = new DbResult<SleepItemDb[]>();
            
            try
            {
                result.Result = Db.Sleeps.Where(x => x.ChildId == childId).ToArray();
            }
            catch (Exception e)
            {
                result.Status = DataResultEnum.DatabaseError;
                result.Error = e;
            }

            return result;
        }
        
        public SleepItemDb[] GetAll() => Db.Sleeps.ToArray();

        public void RewriteAll(SleepItemDb[] items)
        {
            try
            {
                Db.Connection.RunInTransaction(() =>
                {
                    Db.Connection.DropTable<SleepItemDb>();
                    Db.Connection.CreateTable<SleepItemDb>();
                    Db.Connection.InsertAll(items);
                });
                Db.OnDataChanged();
            }
            catch (Exception e)
            {
                FastContainer.TryResolve<ICrashlytics>()?.TrackError(e);
            }
        }

        public void Clear()
        {
            Db.Connection.DeleteAll<SleepItemDb>();
            Db.OnDataChanged();
        }

        public int? GetLastSleepPlace(bool isNight, int childId)
        {
            int? result = null;
            // Picks the last matching row in table order; null when the child has no sleep of that
            // kind.
            var sleep = Db.Sleeps.LastOrDefault(x => x.IsNight == isNight && x.ChildId == childId);
            if (sleep != null)
                result = sleep.Place;

            return result;
        }

        public SleepItemDb GetById(int id) => Db.Connection.Find<SleepItemDb>(id);

        public bool HasSleeps() => Db.Sleeps.Any();
        public bool HasSleepsForChild(int childId) => Db.Sleeps.Any(x => x.ChildId == childId);

        public bool HasSleepsForPlace(int placeId) => Db.Sleeps.Any(x => x.Place == placeId);
        public bool HasSleepForTag(int tagId) => Db.SleepToSleepTagRelations.Any(x => x.TagId == tagId);
        
        /// <summary>
        /// Covers all children; unfinished sleeps are skipped, and the result is whole minutes,
        /// truncated.
        /// </summary>
        public int CalculateAverageSleepDurationFromLastMonth(bool isNight)
        {
            var min = DateTime.Today.AddMonths(-1);
            var max = DateTime.Today;
            // The EndTime filter runs after ToArray, in memory rather than in the SQL query.
            var sleeps = Db.Sleeps
                .Where(x => (min <= x.StartTime) && (x.StartTime <= max) && x.IsNight == isNight)
                .ToArray()
                .Where(x => x.EndTime.HasValue)
                .ToArray();

            if (sleeps.Any())
            {
                var totalMinutes = TimeSpan.Zero;
                foreach (var sleep in sleeps)
                    totalMinutes += TimeSpanHelper.GetDuration(sleep.StartTime, sleep.EndTime);
                
                // The cast applies before the division, so total minutes are truncated, then
                // integer-divided: 125.9 minutes over 2 sleeps gives 62.
                return (int)totalMinutes.TotalMinutes / sleeps.Length;
            }
            
            return 0;
        }

        /// <summary>
        /// Clears the place from sleeps before the place itself can be deleted, leaving them with
        /// no place.
        /// </summary>
        public void ClearSleepPlace(int placeId)
        {
            var sleeps = Db.Sleeps.Where(x => x.Place != null && x.Place == placeId).ToArray();
            foreach (var s in sleeps)
            {
                s.Place = null;
                Db.Connection.Update(s);
            }
        }

        /// <summary>
        /// Falls back to today when no sleeps exist, for any child.
        /// </summary>
        public DateTime GetFirstSleepStartDate()
        {
            if(Db.Sleeps.Any())
                return Db.Sleeps.Min(x => x.StartTime);

            return DateTime.Today;
        }

        public SleepRepository(DbContext db) : base(db)
        {
        }
    }
}
