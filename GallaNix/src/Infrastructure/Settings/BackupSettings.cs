using Xamarin.Essentials;

namespace GallaNix.Infrastructure.Settings
{
    public static class BackupSettings
    {
        public static bool IsAutoBackupEnabled
        {
            get => Preferences.Get(nameof(IsAutoBackupEnabled), false);
            set => Preferences.Set(nameof(IsAutoBackupEnabled), value);
        }
    }
}
