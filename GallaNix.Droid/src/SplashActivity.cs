/*
 * Launcher activity that shows the splash theme and immediately starts MainActivity. NoHistory
 * keeps it out of the back stack, so Back from the main screen does not return to it.
 */
using Android.App;
using Android.OS;

namespace GallaNix.Droid
{
	[Activity(Theme = "@style/Theme.Splash", MainLauncher = true, NoHistory = true)]
	public sealed class SplashActivity : Activity
	{
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			StartActivity(typeof(MainActivity));
		}
	}
}
