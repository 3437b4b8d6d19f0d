using Xamarin.Essentials;

namespace GallaNix.Infrastructure.Settings
{
    /// <summary>
    /// Chosen language ("en", "ru") and country ("US", "RU"); empty until set.
    /// </summary>
    public static class LanguageSettings
    {
        public static string SelectedLanguage
        {
            get => Preferences.Get(nameof(SelectedLanguage), string.Empty);
            set => Preferences.Set(nameof(SelectedLanguage), value);
        }

        public static string SelectedCountry
        {
            get => Preferences.Get(nameof(SelectedCountry), string.Empty);
            set => Preferences.Set(nameof(SelectedCountry), value);
        }
    }
}
