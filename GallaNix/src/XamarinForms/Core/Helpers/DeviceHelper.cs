using System;
using Xamarin.Forms;

namespace XamarinForms.Core.Helpers
{
    /// <summary>
    /// Chooses values and actions by Device.RuntimePlatform.
    /// </summary>
    public static class DeviceHelper
    {
        public static T OnPlatform<T>(T iOS, T Android)
        {
            // Every platform other than iOS gets the Android value.
            return Device.RuntimePlatform == Device.iOS ? iOS : Android;
        }

        /// <summary>
        /// Unlike the generic overload, this runs neither action on platforms other than iOS and
        /// Android. A null action is skipped.
        /// </summary>
        public static void OnPlatform(Action iOS, Action Android)
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                iOS?.Invoke();
            }
            else if (Device.RuntimePlatform == Device.Android)
            {
                Android?.Invoke();
            }
        }

        public static void OniOs(Action action)
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                // Unlike OnPlatform, a null action throws here, on the matching platform only.
                action();
            }
        }

        public static void OnAndroid(Action action)
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                action();
            }
        }
    }
}
