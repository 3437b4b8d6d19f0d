using GallaNix.DAL.Repositories.Criterias;
using GallaNix.Models;
using GallaNix.Areas.SleepList.Models;
using GallaNix.DAL.Models.Events;
using GallaNix.DAL.Models.Sleeps;
using System.Collections.Generic;
using System;

namespace GallaNix.Infrastructure.Services
{
    public interface ISleepFacade
    {
        SleepItemDb GetSleepWithoutEnd(SleepSearchCriteria criteria);

        IDurationItem[] GenerateSleepList(SleepListCriteria criteria);

        void AddOrUpdate(SleepItemDb sleep);

        void Remove(SleepItemDb sleep);

        void Remove(int sleepId);

        void RemoveSleepsByChildId(int sleepId);

        SleepFoodDb[] GetFoodsBySleep(int sleepId);

        void AddOrUpdateEvent(SleepFoodDb foodToSave);

        void AddOrUpdateSleepEvents(IEnumerable<SleepFoodDb> foodsToSave);

        void RemoveSleepFood(IEnumerable<SleepFoodDb> foodsToRemove);

        void RemoveSleepEventsForSleep(int sleepId);

        bool HasEventsForDate(int sleepId, DateTime date);

        int CalculateAverageSleepDurationFromLastMonth(bool isNight);

        void UpdateSleepComment(int sleepId, string comment);

        int? GetLastSleepPlace(bool isNight);

        bool HasSleepsForChild(int childId);
    }
}
