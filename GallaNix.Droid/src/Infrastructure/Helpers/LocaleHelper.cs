using Android.Content;
using Android.Content.Res;
using Java.Util;

namespace GallaNix.Droid.Infrastructure.Helpers
{
    public static class LocaleHelper
    {
        /// <summary>
        /// A context whose resources are in the given language, so a widget speaks the language
        /// chosen in the app. Without a language (the app has not run yet) the context is kept.
        /// </summary>
        public static Context ChangeLocale(this Context context, string language, string country)
        {
            if (string.IsNullOrEmpty(language))
                return context;

            var configuration = new Configuration();
            configuration.SetLocale(new Locale(language, country ?? string.Empty));

            return context.CreateConfigurationContext(configuration);
        }
    }
}
