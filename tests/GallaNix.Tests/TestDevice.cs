using System;
using System.Collections;
using System.IO;
using System.Reflection;
using Android.StandIn;
using Plugin.InAppBilling;
using Rg.Plugins.Popup.Services;
using XamarinForms.Core.Helpers;

namespace GallaNix.Tests
{
    /// <summary>
    /// Gives each test a fresh stand-in device with its own empty data folder.
    /// </summary>
    public static class TestDevice
    {
        public static string Fresh()
        {
            var folder = Path.Combine(Path.GetTempPath(), "GallaNixTests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("GALLANIX_DATA_DIR", folder);
            BillingStandIn.Clear();
            NewProcess();
            return folder;
        }

        /// <summary>
        /// What a new process starts without: the device's state, the app's subscriptions to its
        /// message hub and open popups (the tests run in one process).
        /// </summary>
        public static void NewProcess()
        {
            AndroidHost.Reset();
            Clear(EventAggregator.Current, "_handlers");
            Clear(PopupNavigation.Instance, "_stack");
        }

        private static void Clear(object owner, string field)
        {
            var value = owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
            (value as IList)?.Clear();
            (value as IDictionary)?.Clear();
        }
    }
}
