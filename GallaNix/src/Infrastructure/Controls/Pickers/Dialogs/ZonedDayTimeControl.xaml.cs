using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GallaNix.Infrastructure.Controls.Pickers.Dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ZonedDayTimeControl
    {
        /// <summary>
        /// The date and time parts are also made transparent so the dialog background shows through
        /// all of them.
        /// </summary>
        public ZonedDayTimeControl()
        {
            InitializeComponent();
            this.BackgroundColor = Color.Transparent;

            this.Time.BackgroundColor = Color.Transparent;
            this.Date.BackgroundColor = Color.Transparent;
        }
    }
}
