using System;
using System.Threading.Tasks;
using GallaNix.Contracts.Services;
using Plugin.LocalNotification;

namespace GallaNix.Services
{
    public class NotificationService : INotificationService
    {
        /// <summary>
        /// Only waits 100 ms; no permission is requested here.
        /// </summary>
        public async Task RequestPermission()
        {
            await Task.Delay(100);
        }

        public void Schedule(int id, string title, string message, DateTime notifyTime, string iconResourceName)
        {
            // The icon argument is not used. Scheduling with an id already in use goes to the
            // plugin with that same id.
            var notification = new NotificationRequest
            {
                ReturningData = "Dummy data", // Returning data when tapped on notification.
                NotificationId = id,
                Title = title,
                Description = message,
                Schedule = new NotificationRequestSchedule { NotifyTime = notifyTime },
            };

            NotificationCenter.Current.Show(notification);
        }

        public void Cancel(string id)
        {
            // Ids that do not parse as an int are ignored.
            if (int.TryParse(id, out var notificationId))
                NotificationCenter.Current.Cancel(notificationId);
        }
    }
}
