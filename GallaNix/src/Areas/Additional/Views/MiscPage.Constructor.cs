using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GallaNix.Areas.Additional.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MiscPage
    {
        public MiscPage()
        {
            // Builds the XAML-declared UI; named elements stay null until then.
            InitializeComponent();
        }
    }
}
