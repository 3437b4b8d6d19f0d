using Xamarin.Essentials;

namespace GallaNix.Infrastructure.Settings
{
    public static class ProfileSettings
    {
        /// <summary>
        /// Child selected by versions before the children table had IsSelected.
        /// </summary>
        public static int CurrentProfileId => Preferences.Get(nameof(CurrentProfileId), 0);
    }
}
