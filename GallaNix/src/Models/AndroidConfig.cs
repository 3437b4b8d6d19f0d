namespace GallaNix.Models
{
    /// <summary>
    /// Android facts the shared code needs; MainActivity fills them at start.
    /// </summary>
    public sealed class AndroidConfig
    {
        public bool IsWidgetPinningSupported { get; set; }

        /// <summary>
        /// The channel MainActivity creates with NotificationCenter.CreateNotificationChannel(null),
        /// Plugin.LocalNotification's default channel.
        /// </summary>
        public string AndroidNotificationChannelId { get; } = "Plugin.LocalNotification.GENERAL";
    }
}
