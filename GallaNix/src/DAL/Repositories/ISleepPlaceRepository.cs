using GallaNix.DAL.Models.Sleeps;
using SQLite;
using System.Collections.Generic;
using Xamarin.Data.Models;

namespace GallaNix.DAL.Repositories
{
    public interface ISleepPlaceRepository
    {
        SleepPlaceDb[] GetAll();

        SleepPlaceDb GetById(int id);

        void AddOrUpdate(SleepPlaceDb newPlace, bool withOrdering = true);

        DbResult Remove(int id);

        SleepPlaceDb GetFirstPlace();

        void RewriteAll(SleepPlaceDb[] places);

        /// <summary>
        /// Exposes the raw SQLiteConnection, so callers can work outside this interface's methods.
        /// </summary>
        SQLiteConnection Context { get; }

        /// <summary>
        /// Parameter order is current then new, the reverse of ISleepTagRepository.ChangeOrder.
        /// </summary>
        void ChangeOrder(int placeId, int currentOrder, int newOrder);

        void Clear();

        void AddOrUpdate(IEnumerable<SleepPlaceDb> places);
    }
}
