using System;
using System.Collections.Generic;
using System.Linq;
using GallaNix.DAL.Models.Events;
using GallaNix.DAL.Base;
using Xamarin.Core.Infrastructure.Container;
using SQLite;
using Xamarin.Core.Interfaces;

namespace GallaNix.DAL.Repositories
{
    /// <summary>
    /// Stores feedings and other events attached to sleeps. Unlike ChildRepository, most writes
    /// here let exceptions reach the caller.
    /// </summary>
    public sealed class EventsRepository : BaseRepository, IEventsRepository
    {
        public SleepFoodDb[] GetEventsBySleep(int sleepId)
        {
            return Db.Events.Where(x => x.SleepId == sleepId).ToArray();
        }
        
        public SleepFoodDb[] GetEventsBySleep(int sleepId, int childId)
        {
            return Db.Events.Where(x => x.SleepId == sleepId && x.ChildId == childId).ToArray();
        }

        public void AddOrUpdate(SleepFoodDb foodToSave)
        {
            if(foodToSave == null)
            {
                return;
            }

            if(Db.Connection.Find<SleepFoodDb>(foodToSave.Id) == null)
            {
                Db.Connection.Insert(foodToSave, typeof(SleepFoodDb));
            }
            else
            {
                Db.Connection.Update(foodToSave, typeof(SleepFoodDb));
            }
            
            Db.OnDataChanged();
        }

        /// <summary>
        /// Each item is saved on its own and raises OnDataChanged, so a batch raises one
        /// notification per item.
        /// </summary>
        public void AddOrUpdate(IEnumerable<SleepFoodDb> foodsToSave)
        {
            if(foodsToSave == null)
            {
                return;
            }
            
            foreach (var foodToSave in foodsToSave)
            {
                AddOrUpdate(foodToSave);
            }
        }

        public void Remove(IEnumerable<SleepFoodDb> foodsToRemove)
        {
            if(foodsToRemove == null)
            {
                return;
            }
            
            foreach (var foodToRemove in foodsToRemove)
            {
                Db.Connection.Delete(foodToRemove);
            }
            
            Db.OnDataChanged();
        }

        public bool HasFoodForDate(int sleepId, DateTime date)
        {
            return Db.Events.Any(x => x.SleepId == sleepId && x.StartDate == date);
        }
        
        public SleepFoodDb[] GetAll()
        {
            return Db.Events.ToArray();
        }

        /// <summary>
        /// Rebuilds the table; a null array leaves it empty.
        /// </summary>
        public void RewriteAll(SleepFoodDb[] foods)
        {
            try
            {
                Db.Connection.RunInTransaction(() =>
                {
                    Db.Connection.DropTable<SleepFoodDb>();
                    Db.Connection.CreateTable<SleepFoodDb>();

                    if (foods != null)
                    {
                        Db.Connection.InsertAll(foods);
                    }
                });
                
                Db.OnDataChanged();
            }
            catch (Exception ex)
            {
                FastContainer.TryResolve<ICrashlytics>()?.TrackError(ex);
            }
        }

        /// <summary>
        /// Type 2 also counts events whose Type is null, so rows stored without a type are treated
        /// as type 2. Example: types {2, null, 1} give 2 for type 2 and 1 for type 1.
        /// </summary>
        public int GetEventsCountByType(int sleepId, int type)
        {
            if (type == 2)
            {
                return Db.Events.Count(x => x.SleepId == sleepId && (x.Type != null && x.Type == type || x.Type == null));
            }
            
            return Db.Events.Count(x => x.SleepId == sleepId && x.Type != null && x.Type == type);
        }
        
        public void Clear()
        {
            Db.Connection.DeleteAll<SleepFoodDb>();
        }
        
        public EventsRepository(DbContext db) : base(db)
        {
        }
    }
}
