using GallaNix.Areas.SleepNorms.Controllers;
using GallaNix.Areas.SleepNorms.ViewModels;
using GallaNix.Helpers;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using XamarinForms.Core.Views;

namespace GallaNix.Areas.SleepNorms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SleepNormsEditorPage : ShellContentPage
    {
        public SleepNormsEditorPage()
        {
            // Builds the controls declared in this page's XAML, so it must run before they are
            // used.
            InitializeComponent();
        }
    }
}
