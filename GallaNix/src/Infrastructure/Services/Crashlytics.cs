using System;
using System.Collections.Generic;
using Microsoft.AppCenter.Crashes;
using Xamarin.Core.Interfaces;

namespace GallaNix.Infrastructure.Services
{
    public sealed class Crashlytics : ICrashlytics
    {
        public void TrackError(Exception ex)
        {
            Crashes.TrackError(ex);
        }

        /// <summary>
        /// Reports a handled exception to App Center with the given string properties attached.
        /// </summary>
        public void TrackError(Exception ex, IDictionary<string, string> userInfo)
        {
            Crashes.TrackError(ex, userInfo);
        }
    }
}
