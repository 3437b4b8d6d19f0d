using GallaNix.Areas.SleepNorms.ViewModels;
using GallaNix.Shared.Common;
using GallaNix.Shared.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamarinForms.Core.Views;
using static GallaNix.Shared.App.ApplicationShellCoordinator;

namespace GallaNix.Areas.SleepNorms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SleepNormsEditorPage : ShellContentPage
    {
        public SleepNormsEditorPage(SleepNormsEditorViewModel viewModel)
        {
            InitializeComponent();

            // Set after InitializeComponent so the XAML bindings resolve against this view model.
            BindingContext = viewModel;
        }

        private void TheVShell_PropertyChanged(object sender, Shared.Events.AnimatedPageProgressChangedEventItem e)
        {
            grdRoot.Scale = e.Scale;
            // PositionX is a fraction of the display width, so 0.5 on a 1080-wide display shifts
            // the root grid by 540 pixels.
            grdRoot.TranslationX = e.PositionX * DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density;
        }
    }
}
