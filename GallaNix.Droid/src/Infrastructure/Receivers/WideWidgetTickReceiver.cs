using Android.Content;
using GallaNix.Droid.Infrastructure.Helpers;
using GallaNix.Droid.Infrastructure.Widget;

namespace GallaNix.Droid.Infrastructure.Receivers
{
    /// <summary>
    /// The minute tick of the wide widgets (an alarm set by WidgetWide): redraws them, and
    /// the redraw sets the next tick.
    /// </summary>
    [BroadcastReceiver(Exported = false)]
    public sealed class WideWidgetTickReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            WidgetHelper.UpdateWidget(context, typeof(WidgetWide));
        }
    }
}
