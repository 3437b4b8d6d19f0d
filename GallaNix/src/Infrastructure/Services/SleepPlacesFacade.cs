using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GallaNix.DAL.Models.Sleeps;
using GallaNix.DAL.Repositories;
using GallaNix.Resources;
using Xamarin.Forms;

namespace GallaNix.Infrastructure.Services {
  public sealed class SleepPlacesFacade : ISleepPlacesFacade {
    private readonly ISleepRepository _sleepRepository;
    private readonly ISleepPlaceRepository _placeRepository;

    public SleepPlacesFacade(ISleepRepository sleepRepository, ISleepPlaceRepository placeRepository) {
      _sleepRepository = sleepRepository;
      _placeRepository = placeRepository;
    }

    public SleepPlaceDb[] GetAll() => _placeRepository.GetAll();

    public void AddOrUpdatePlace(SleepPlaceDb itemToSave, bool withOrdering) => _placeRepository.AddOrUpdate(itemToSave, withOrdering);

    public void AddOrUpdate(IEnumerable<SleepPlaceDb> places) => _placeRepository.AddOrUpdate(places);

    public SleepPlaceDb GetFirstPlace() => _placeRepository.GetFirstPlace();

    public SleepPlaceDb GetById(int placeId) => _placeRepository.GetById(placeId);

    public bool HasEqualsByHeader(string header) => _placeRepository.GetAll().Any(x => string.Equals(x.Header, header, StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// A place that has sleeps is removed only after the user confirms. A place without sleeps is
    /// removed at once.
    /// </summary>
    public async Task RemovePlaceAsync(int placeId, string header) {
      var hasSleeps = await Task.Run(() => _sleepRepository.HasSleepsForPlace(placeId));
      var result = false;

      if(hasSleeps == true) {
        // Each platform gets its own dialog. On other platforms the result stays false, so a place
        // with sleeps is kept.
        switch(Device.RuntimePlatform) {
          case Device.iOS:
            result = await Application.Current.MainPage.DisplayActionSheet(string.Format(LocalizedResources.RemovePlaceError, header), LocalizedResources.Cancel, LocalizedResources.Common_Remove) == LocalizedResources.Common_Remove;
            break;
          case Device.Android:
            result = await Application.Current.MainPage.DisplayAlert(LocalizedResources.Warning, string.Format(LocalizedResources.RemovePlaceError, header), LocalizedResources.Common_Remove, LocalizedResources.Cancel);
            break;
        }
      }
      else {
        result = true;
      }

      if(result == true) {
        await Task.Run(() => {
          _placeRepository.Remove(placeId);
          // The sleeps that used the removed place have it cleared so they do not keep pointing to
          // it.
          _sleepRepository.ClearSleepPlace(placeId);
        });
      }
    }

    public async Task ChangePlaceOrderAsync(int placeId, int currentOrder, int newOrder) => await Task.Run(() => _placeRepository.ChangeOrder(placeId, currentOrder, newOrder));
  }
}
