using System.Threading.Tasks;

namespace XamarinForms.Core.PlatformServices
{
    public interface IAdmobRewardedPlatformService
    {
        /// <summary>
        /// Shows a rewarded ad; true when the reward was earned.
        /// </summary>
        Task<bool> ShowAsync(string adUnitId);
    }
}
