using Xamarin.Essentials;

namespace GallaNix.Infrastructure.Settings
{
    public static class TimeCalcSettings
    {
        /// <summary>
        /// Index of the last calculation type (0 to 2).
        /// </summary>
        public static int LastSelected
        {
            get => Preferences.Get(nameof(LastSelected), 0);
            set => Preferences.Set(nameof(LastSelected), value);
        }
    }
}
