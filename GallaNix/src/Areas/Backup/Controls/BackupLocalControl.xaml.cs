using Xamarin.Forms;

namespace GallaNix.Areas.Backup.Controls
{
    public partial class BackupLocalControl : ContentView
    {
        /// <summary>
        /// Sets no BindingContext; the compiled bindings expect a BackupViewModel.
        /// </summary>
        public BackupLocalControl()
        {
            // Creates the buttons and hint labels declared in the XAML.
            InitializeComponent();
        }
    }
}
