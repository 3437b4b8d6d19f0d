using GallaNix.Models.Enums;
using Xamarin.Essentials;

namespace GallaNix.Infrastructure.Settings
{
    /// <summary>
    /// Home-screen widget theme; dark-mode times are TimeSpan strings in the "c" format.
    /// </summary>
    public static class WidgetSettings
    {
        public static ThemeEnum WidgetTheme
        {
            get => (ThemeEnum)Preferences.Get(nameof(WidgetTheme), (int)ThemeEnum.Light);
            set => Preferences.Set(nameof(WidgetTheme), (int)value);
        }

        public static string WidgetDarkModeStart
        {
            get => Preferences.Get(nameof(WidgetDarkModeStart), "21:00:00");
            set => Preferences.Set(nameof(WidgetDarkModeStart), value);
        }

        public static string WidgetDarkModeEnd
        {
            get => Preferences.Get(nameof(WidgetDarkModeEnd), "07:00:00");
            set => Preferences.Set(nameof(WidgetDarkModeEnd), value);
        }
    }
}
