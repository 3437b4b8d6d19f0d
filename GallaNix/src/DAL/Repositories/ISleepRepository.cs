using GallaNix.DAL.Repositories.Criterias;
using GallaNix.DAL.Models.Sleeps;
using System.Collections.Generic;
using System;
using Xamarin.Data.Models;

namespace GallaNix.DAL.Repositories
{
    public interface ISleepRepository
    {
        void AddOrUpdate(SleepItemDb item);

        void Remove(SleepItemDb sleep);

        void Remove(int sleepId);

        void RemoveSleepsByChildId(int childId);

        IEnumerable<SleepItemDb> GetSleepsForDate(DateTime date, int childId);

        IReadOnlyList<SleepItemDb> GetAllSleepsBetweenTodayAndTomorrow(DateTime date, int childId);

        SleepItemDb GetSleepWithoutEnd(SleepSearchCriteria criteria);

        /// <summary>
        /// The per-child overload wraps the array in a DbResult, while the parameterless GetAll
        /// returns a bare array.
        /// </summary>
        DbResult<SleepItemDb[]> GetAll(int childId);

        SleepItemDb[] GetAll();

        void RewriteAll(SleepItemDb[] items);

        void Clear();

        /// <summary>
        /// The result is nullable, so callers must handle null.
        /// </summary>
        int? GetLastSleepPlace(bool isNight, int childId);

        SleepItemDb GetById(int id);

        bool HasSleeps();

        bool HasSleepsForChild(int childId);

        bool HasSleepsForPlace(int placeId);

        bool HasSleepForTag(int tagId);

        int CalculateAverageSleepDurationFromLastMonth(bool isNight);

        void ClearSleepPlace(int placeId);

        DateTime GetFirstSleepStartDate();
    }
}
