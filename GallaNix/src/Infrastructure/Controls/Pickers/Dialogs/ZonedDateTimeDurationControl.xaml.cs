using Xamarin.Forms.Xaml;

namespace GallaNix.Infrastructure.Controls.Pickers.Dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ZonedDateTimeDurationControl
    {
        /// <summary>
        /// Built from XAML compiled at build time.
        /// </summary>
        public ZonedDateTimeDurationControl()
        {
            InitializeComponent();
        }
    }
}
