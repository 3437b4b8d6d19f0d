/*
 * Grid-based view whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GallaNix.Areas.Notifications.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationItemView : Grid
    {
        public NotificationItemView()
        {
            // Builds the XAML-declared children into this grid.
            InitializeComponent();
        }
    }
}
