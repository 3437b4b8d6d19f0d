using GallaNix.DAL.Models.Sleeps;
using GallaNix.DAL.Repositories;
using GallaNix.Resources;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System;
using Xamarin.Forms;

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
