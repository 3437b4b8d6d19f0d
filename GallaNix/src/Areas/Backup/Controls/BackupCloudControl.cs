/*
 * Code-behind for a Grid control whose layout comes from its XAML markup.
 */
using Xamarin.Forms;

namespace GallaNix.Areas.Backup.Controls {
    public partial class BackupCloudControl : Grid {
        public BackupCloudControl() {
            // Builds the markup-declared child views; without it the grid stays empty.
            InitializeComponent();
        }
    }
}
