using GallaNix.DAL.Models.Events;
using System.Collections.Generic;
using System;

namespace GallaNix.DAL.Repositories
{
    public interface IEventsRepository
    {
        SleepFoodDb[] GetEventsBySleep(int sleepId);

        /// <summary>
        /// This overload also filters by childId; the other takes only the sleep id.
        /// </summary>
        SleepFoodDb[] GetEventsBySleep(int sleepId, int childId);

        void AddOrUpdate(SleepFoodDb foodToSave);

        void AddOrUpdate(IEnumerable<SleepFoodDb> foodsToSave);

        void Remove(IEnumerable<SleepFoodDb> foodsToRemove);

        bool HasFoodForDate(int sleepId, DateTime date);

        SleepFoodDb[] GetAll();

        void RewriteAll(SleepFoodDb[] foods);

        /// <summary>
        /// The event type is passed as a plain int.
        /// </summary>
        int GetEventsCountByType(int sleepId, int type);

        void Clear();
    }
}
