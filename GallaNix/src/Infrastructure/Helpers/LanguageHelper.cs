using System;
using System.Globalization;

namespace GallaNix.Infrastructure.Helpers
{
    public static class LanguageHelper
    {
        /// <summary>
        /// Returns the native name of the culture for the language code, or an empty string when
        /// the culture cannot be created; country is not used.
        /// </summary>
        public static string GetSelectedLanguageTitle(string language, string country)
        {
            try
            {
                var culture = new CultureInfo(language);
                return culture.NativeName;
            }
            catch (Exception ex)
            {
                // The error is only reported, and only if a crash tracker is registered; the
                // caller still gets an empty string.
                Xamarin.Core.Infrastructure.Container.FastContainer
                    .TryResolve<Xamarin.Core.Interfaces.ICrashlytics>()?.TrackError(ex);
            }

            return "";
        }
    }
}
