using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GallaNix.Areas.SleepGraphic.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SleepSummaryView
    {
        /// <summary>
        /// Constructs the view from its compiled XAML.
        /// </summary>
        public SleepSummaryView()
        {
            InitializeComponent();
        }
    }
}
