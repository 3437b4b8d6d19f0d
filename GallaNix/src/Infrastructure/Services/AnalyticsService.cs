using System.Collections.Generic;
using Microsoft.AppCenter.Analytics;
using Xamarin.Core.Interfaces;

namespace GallaNix.Infrastructure.Services
{
    /// <summary>
    /// Pass-through to App Center Analytics so callers depend only on IAnalyticsService.
    /// </summary>
    public sealed class AnalyticsService : IAnalyticsService
    {
        public void TrackEvent(string name)
        {
            Analytics.TrackEvent(name);
        }

        public void TrackEvent(string name, IDictionary<string, string> properties)
        {
            Analytics.TrackEvent(name, properties);
        }
    }
}
