/*
 * Code-behind for a Xamarin.Forms view whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GallaNix.Models;

namespace GallaNix.Areas.Backup.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BackupCloudItemControl : ContentView
    {
        public BackupCloudItemControl()
        {
            // Builds the view's children from that XAML; named elements are null until it runs.
            InitializeComponent();
        }
    }
}
