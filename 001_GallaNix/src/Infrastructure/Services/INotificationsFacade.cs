using GallaNix.Infrastructure.Helpers;
using GallaNix.Infrastructure.Settings;
using GallaNix.Resources;
using Plugin.LocalNotification;
using System.Threading.Tasks;
using System;
using Xamarin.Core.Extensions;
using Xamarin.Core.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using XamarinForms.Core.Helpers;

namespace GallaNix.Infrastructure.Services
{
    public interface INotificationsFacade
    {
        Task<bool> CreateAsync(TimeSpan interval, bool forSleep = true);

        Task<bool> CreateAsync(DateTime date, bool forSleep = true);

        void Cancel(string notificationId);

        void CancelAll();
    }
}
