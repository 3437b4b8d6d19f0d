// Stand-in for Microsoft.AppCenter (with Analytics and Crashes): nothing is sent anywhere; the calls only return.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter
{
    /// <summary>
    /// Entry point of the SDK. Starting does nothing here.
    /// </summary>
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    /// <summary>
    /// Event tracking. Named in <c>AppCenter.Start</c> by its type; events are dropped.
    /// </summary>
    public class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    /// <summary>
    /// Error reporting. Named in <c>AppCenter.Start</c> by its type; errors are dropped.
    /// </summary>
    public class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
        }
    }
}
