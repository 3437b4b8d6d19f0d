using System;
using System.Collections.Generic;
using System.Linq;
using GallaNix.DAL.Base;
using GallaNix.DAL.Models.Sleeps;
using GallaNix.Resources;
using Xamarin.Core.Infrastructure.Container;
using Xamarin.Core.Interfaces;
using Xamarin.Data.Models;
using SQLite;

namespace GallaNix.DAL.Repositories
{
    /// <summary>
    /// Stores sleep places and their display order; most writes raise Db.OnDataChanged so listeners
    /// refresh.
    /// </summary>
    public sealed class SleepPlaceRepository : BaseRepository, ISleepPlaceRepository
    {
        public SleepPlaceDb[] GetAll()
        {
            var result = Db.SleepPlaces
                .OrderBy(x => x.Order)
                .ToArray();
            // Duplicate Order values are repaired on read by renumbering every place 0..n-1 in the
            // sorted order and saving each, so GetAll can write to the database.
            if (result.GroupBy(x => x.Order).Any(x => x.Count() > 1))
            {
                for (int index = 0, count = result.Length; index < count; index++)
                {
                    var item = result[index];
                    item.Order = index;
                    Db.Connection.Update(item);
                }
            }

            return result;
        }

        public SleepPlaceDb GetById(int id)
            => Db.SleepPlaces.FirstOrDefault(x => x.Id == id);

        /// <summary>
        /// A new place goes to the front: with withOrdering every existing place moves down by one
        /// first, so a place already at Order 0 ends at 1 before the insert.
        /// </summary>
        public void AddOrUpdate(SleepPlaceDb newPlace, bool withOrdering = true)
        {
            // Only a primary key that is not found yet counts as new; any other id overwrites the
            // stored row.
            if (Db.Connection.Find<SleepPlaceDb>(newPlace.Id) == null)
            {
                var places = Db.SleepPlaces.ToArray();
                if (withOrdering)
                {
                    foreach (var place in places.OrderBy(x => x.Order))
                    {
                        place.Order += 1;
                        Db.Connection.Update(place);
                    }
                }

                Db.Connection.Insert(newPlace);
            }
            else
            {
                Db.Connection.Update(newPlace);
            }

            Db.OnDataChanged();
        }

        public DbResult Remove(int id)
        {
            var result = new DbResult();
            try
            {
                var place = Db.Connection.Table<SleepPlaceDb>().FirstOrDefault(x => x.Id == id);
                if (place != null)
                {
                    Db.Connection.Delete(place);
                    Db.OnDataChanged();
                }
            }
            catch (Exception e)
            {
                FastContainer.TryResolve<ICrashlytics>()?.TrackError(e);
                result.Status = DataResultEnum.DatabaseError;
            }

            return result;
        }

        /// <summary>
        /// Never returns null: with no places stored, a default bed place is inserted and returned,
        /// without raising OnDataChanged.
        /// </summary>
        public SleepPlaceDb GetFirstPlace()
        {
            var place = Db.SleepPlaces.FirstOrDefault();
            if (place == null)
            {
                place = new SleepPlaceDb {Header = LocalizedResources.DreamPlace_Bed};
                Db.Connection.Insert(place);
            }

            return place;
        }

        /// <summary>
        /// Drops and recreates the table, so all existing rows are lost even when places is null;
        /// failures are only reported.
        /// </summary>
        public void RewriteAll(SleepPlaceDb[] places)
        {
            try
            {
                Db.Connection.RunInTransaction(() =>
                {
                    Db.Connection.DropTable<SleepPlaceDb>();
                    Db.Connection.CreateTable<SleepPlaceDb>();
                    if (places != null)
                        Db.Connection.InsertAll(places);
                });
                Db.OnDataChanged();
            }
            catch (Exception e)
            {
                FastContainer.TryResolve<ICrashlytics>()?.TrackError(e);
            }
        }
        public SQLiteConnection Context => Db.Connection;
        /// <summary>
        /// Swaps the places holding currentOrder and newOrder, then renumbers all from 1, so orders
        /// become 1..n here while GetAll repairs to 0..n-1. First throws if either order value is
        /// missing; placeId is not used.
        /// </summary>
        public void ChangeOrder(int placeId, int currentOrder, int newOrder)
        {
            var list = Db.SleepPlaces
                .OrderBy(x => x.Order)
                .ToList();
            var newPlace = list.First(x => x.Order == newOrder);
            var idxOfNewPlace = list.IndexOf(newPlace);

            var changingPlace = list.First(x => x.Order == currentOrder);
            var idxOfChangingPlace = list.IndexOf(changingPlace);

            list[idxOfNewPlace] = changingPlace;
            list[idxOfChangingPlace] = newPlace;
            
            // Example: orders 1,2,3 with currentOrder 3 and newOrder 1 give the third place order
            // 1 and the first place order 3.
            for (int index = 0, count = list.Count; index < count; index++)
            {
                var place = list[index];
                place.Order = index + 1;
                Db.Connection.Update(place);
            }

            Db.OnDataChanged();
        }

        public void Clear()
        {
            Db.Connection.DeleteAll<SleepPlaceDb>();
        }

        /// <summary>
        /// InsertOrReplace keeps the given ids; no reordering and no change notification.
        /// </summary>
        public void AddOrUpdate(IEnumerable<SleepPlaceDb> places)
        {
            if (places == null)
                return;

            foreach (var sleepTag in places)
                Db.Connection.InsertOrReplace(sleepTag);
        }

        public SleepPlaceRepository(DbContext db) : base(db)
        {
        }
    }
}
