/*
 * Keeps one DateTime in Xamarin.Essentials Preferences, stored under the property's own name.
 */
using System;
using Xamarin.Essentials;

namespace GallaNix.Infrastructure.Settings
{
    public static class InAppSettings
    {
        /// <summary>
        /// Day of the last purchase check.
        /// </summary>
        public static DateTime LastInAppCheckDate
        {
            // Reads DateTime.MinValue until a date has been stored, so any stored date compares
            // later.
            get => Preferences.Get(nameof(LastInAppCheckDate), DateTime.MinValue);
            set => Preferences.Set(nameof(LastInAppCheckDate), value);
        }
    }
}
