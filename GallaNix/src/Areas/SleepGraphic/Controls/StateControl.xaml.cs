using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GallaNix.Areas.SleepGraphic.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StateControl
    {
        /// <summary>
        /// A transparent background lets the chart behind show through.
        /// </summary>
        public StateControl()
        {
            InitializeComponent();
            BackgroundColor = Color.Transparent;
        }
    }
}
