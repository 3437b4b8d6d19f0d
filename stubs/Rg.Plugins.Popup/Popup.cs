// Stand-in for Rg.Plugins.Popup: the Android entry points.
using System;
using Android.Content;
using Rg.Plugins.Popup.Services;

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        /// <summary>
        /// Nothing to set up here: <see cref="PopupNavigation"/> shows popups without a platform.
        /// </summary>
        public static void Init(Context context)
        {
        }

        /// <summary>
        /// Back with a popup open returns true and leaves closing it to the caller; with none open
        /// the handler runs and false is returned.
        /// </summary>
        public static bool SendBackPressed(Action backPressedHandler = null)
        {
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                return true;
            }

            backPressedHandler?.Invoke();
            return false;
        }
    }
}
