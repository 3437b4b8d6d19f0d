using System.Threading.Tasks;
using Xamarin.Essentials;

namespace GallaNix.Infrastructure.PlatformServices
{
    /// <summary>
    /// The notification permission; only an iOS head implements it.
    /// </summary>
    public interface INotificationPermissionPlatformService
    {
        Task<PermissionStatus> CheckStatusAsync();

        Task<PermissionStatus> RequestAsync();
    }
}
