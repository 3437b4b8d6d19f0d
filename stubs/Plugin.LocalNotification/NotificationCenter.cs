// Stand-in for Plugin.LocalNotification: the notification center keeps scheduled requests in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.LocalNotification
{
    /// <summary>
    /// Access to the platform's notification service.
    /// </summary>
    public static partial class NotificationCenter
    {
        internal const string GeneralChannelId = "Plugin.LocalNotification.GENERAL";

        public static NotificationCenterService Current { get; } = new NotificationCenterService();
    }

    /// <summary>
    /// Schedules, lists and cancels notifications. A request is pending until its NotifyTime has
    /// passed; one with no NotifyTime is shown at once and never pending. (The real plugin's
    /// interface name, INotificationService, is not used: GN/Services/NotificationService.cs imports
    /// this namespace next to its own INotificationService.)
    /// </summary>
    public sealed class NotificationCenterService
    {
        private readonly Dictionary<int, NotificationRequest> _scheduled = new Dictionary<int, NotificationRequest>();

        /// <summary>
        /// Schedules the request; one with the same id replaces the earlier one.
        /// </summary>
        public Task<bool> Show(NotificationRequest request)
        {
            lock (_scheduled)
            {
                _scheduled[request.NotificationId] = request;
            }

            return Task.FromResult(true);
        }

        public bool Cancel(params int[] notificationIdList)
        {
            lock (_scheduled)
            {
                foreach (var id in notificationIdList)
                {
                    _scheduled.Remove(id);
                }
            }

            return true;
        }

        public bool CancelAll()
        {
            lock (_scheduled)
            {
                _scheduled.Clear();
            }

            return true;
        }

        /// <summary>
        /// The requests whose NotifyTime is still ahead of DateTime.Now; those already due are
        /// delivered and dropped.
        /// </summary>
        public Task<IList<NotificationRequest>> GetPendingNotificationList()
        {
            lock (_scheduled)
            {
                var now = DateTime.Now;
                foreach (var id in _scheduled.Where(x => !IsPending(x.Value, now)).Select(x => x.Key).ToArray())
                {
                    _scheduled.Remove(id);
                }

                return Task.FromResult<IList<NotificationRequest>>(_scheduled.Values.ToList());
            }
        }

        private static bool IsPending(NotificationRequest request, DateTime now)
        {
            return request.Schedule?.NotifyTime > now;
        }
    }

    /// <summary>
    /// A notification to show, now or at Schedule.NotifyTime.
    /// </summary>
    public class NotificationRequest
    {
        public int NotificationId { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public string ReturningData { get; set; }

        public NotificationRequestSchedule Schedule { get; set; } = new NotificationRequestSchedule();

        public AndroidOption.AndroidOptions Android { get; set; } = new AndroidOption.AndroidOptions();
    }

    /// <summary>
    /// When the notification is shown; null means at once.
    /// </summary>
    public class NotificationRequestSchedule
    {
        public DateTime? NotifyTime { get; set; }
    }

    /// <summary>
    /// Android importance of a notification.
    /// </summary>
    public enum NotificationPriority
    {
        Default = 0,
        High = 1
    }
}

namespace Plugin.LocalNotification.AndroidOption
{
    /// <summary>
    /// Android settings of a request.
    /// </summary>
    public class AndroidOptions
    {
        public string ChannelId { get; set; } = NotificationCenter.GeneralChannelId;

        public AndroidIcon IconSmallName { get; set; }

        public AndroidIcon IconLargeName { get; set; }

        public NotificationPriority Priority { get; set; }
    }

    /// <summary>
    /// An icon named by its Android resource.
    /// </summary>
    public class AndroidIcon
    {
        public AndroidIcon(string resourceName)
        {
            ResourceName = resourceName;
        }

        public string ResourceName { get; }
    }
}
