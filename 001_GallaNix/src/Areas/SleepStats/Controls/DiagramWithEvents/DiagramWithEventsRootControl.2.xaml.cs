using GallaNix.Infrastructure.Controls;
using Xamarin.Forms;

namespace GallaNix.Areas.SleepStats.Controls.DiagramWithEvents
{
    public partial class DiagramWithEventsRootControl : BaseSleepStatsControl
    {
    }
}
