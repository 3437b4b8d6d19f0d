using System.Threading.Tasks;
using GallaNix.Infrastructure.PlatformServices;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace GallaNix.Infrastructure.Helpers
{
    public static class PermissionHelper
    {
        /// <summary>
        /// Only iOS asks the platform service; all other platforms are treated as granted without
        /// any check.
        /// </summary>
        public static async Task<bool> HasNotificationsPermission()
        {
            var status = PermissionStatus.Granted;

            if (Device.RuntimePlatform == Device.iOS)
            {
                var permission = DependencyService.Get<INotificationPermissionPlatformService>();
                status = await permission.CheckStatusAsync();

                // The request is made only when the check is not granted, so a user who already
                // allowed it sees no prompt.
                if (status != PermissionStatus.Granted)
                {
                    status = await permission.RequestAsync();
                }
            }

            return status == PermissionStatus.Granted;
        }
    }
}
