using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.StandIn;
using Xamarin.Forms;
using Xunit;

namespace GallaNix.Tests
{
    /// <summary>
    /// Starts the program the way the launcher does (SplashActivity, then MainActivity with
    /// Forms.Init and LoadApplication(new App())) on the stand-in device.
    /// </summary>
    public static class AppHost
    {
        /// <summary>
        /// Starts the app on a fresh data folder and returns it.
        /// </summary>
        public static App Start()
        {
            TestDevice.Fresh();
            return Launch();
        }

        /// <summary>
        /// Stops the running app, as the system does when the process ends, and starts it again
        /// on the same data folder.
        /// </summary>
        public static App Restart()
        {
            foreach (var activity in AndroidHost.Activities.ToArray())
            {
                activity.PerformPause();
                activity.PerformStop();
                activity.PerformDestroy();
            }

            TestDevice.NewProcess();
            return Launch();
        }

        public static Page CurrentPage
        {
            get
            {
                var page = Application.Current?.MainPage;
                return page is Shell shell ? shell.CurrentPage : page;
            }
        }

        /// <summary>
        /// Lets the app's queued work run on the main thread for a while (fire-and-forget tasks,
        /// async handlers).
        /// </summary>
        public static void Settle(int milliseconds = 200)
        {
            MainLooper.RunUntil(() => false, TimeSpan.FromMilliseconds(milliseconds));
        }

        /// <summary>
        /// Runs the main thread until the condition holds; false when it did not within the time.
        /// </summary>
        public static bool Until(Func<bool> condition, int milliseconds = 10000)
        {
            return MainLooper.RunUntil(condition, TimeSpan.FromMilliseconds(milliseconds));
        }

        /// <summary>
        /// Runs the main thread until the app's task ends, then gives its result or exception.
        /// </summary>
        public static void Wait(Task task)
        {
            Assert.True(Until(() => task.IsCompleted), "The app's task did not end.");
            task.GetAwaiter().GetResult();
        }

        /// <summary>
        /// Every element under the given one, in tree order.
        /// </summary>
        public static IEnumerable<Element> Descendants(Element element)
        {
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                yield return child;
                foreach (var descendant in Descendants(child))
                {
                    yield return descendant;
                }
            }
        }

        private static App Launch()
        {
            var launcher = AndroidHost.FindLauncherActivity(typeof(GallaNix.Droid.SplashActivity).Assembly);
            AndroidHost.Launch(launcher);
            return (App)Application.Current;
        }
    }
}
