using GallaNix.DAL.Models.Sleeps;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GallaNix.Infrastructure.Services
{
    public interface ISleepPlacesFacade
    {
        SleepPlaceDb[] GetAll();

        void AddOrUpdatePlace(SleepPlaceDb itemToSave, bool withOrdering);

        void AddOrUpdate(IEnumerable<SleepPlaceDb> places);

        SleepPlaceDb GetFirstPlace();

        SleepPlaceDb GetById(int placeId);

        bool HasEqualsByHeader(string header);

        Task RemovePlaceAsync(int placeId, string header);

        Task ChangePlaceOrderAsync(int placeId, int currentOrder, int newOrder);
    }
}
