using System;
using System.Threading.Tasks;
using GallaNix.Infrastructure.Settings;
using Xamarin.Forms;
using XamarinForms.Core.Helpers;
using XamarinForms.Core.PlatformServices;

namespace GallaNix.Infrastructure.Services {
  /// <summary>
  /// Shows a rewarded ad and records when one was watched. The returned value is always false in
  /// every branch shown.
  /// </summary>
  public sealed class RewardedAdvFacade : IRewardedAdvFacade {
    public async Task<bool> ShowRewardedAdvAsync() {
      if(Device.RuntimePlatform == Device.iOS) {
        var adv = DependencyService.Get<IAdmobRewardedPlatformService>();
        var result = await adv.ShowAsync(AdMobKeys.RewardedKey);

        if(result) {
          AppSettings.LastAdvDate = DateTime.Now;
          App.UpdateApplicationStateAsync();
          return false;
        }
      }
      else {
        // Off iOS the ad is not shown here; only a message is sent, and the watch time is saved
        // later through SaveRewardedState.
        EventAggregator.Current.SendMessage(EventAggregatorKeys.ShowRewardedAdvKey);
      }

      return false;
    }

    /// <summary>
    /// Same bookkeeping as the iOS success path, for callers that showed the ad themselves.
    /// </summary>
    public void SaveRewardedState() {
      AppSettings.LastAdvDate = DateTime.Now;
      App.UpdateApplicationStateAsync();
    }
  }
}
