/*
 * Shows the first character of the selected child's name, resolving the child repository from the
 * container while the control is constructed.
 */
using GallaNix.DAL.Repositories;
using Xamarin.Core.Infrastructure.Container;
using Xamarin.Forms;

namespace GallaNix.Infrastructure.Controls
{
    public partial class SelectedChildControl : StackLayout
    {
        public SelectedChildControl()
        {
            InitializeComponent();

            var selectedChild = FastContainer.Resolve<IChildRepository>().FindSelected();

            // Substring(0, 1) needs a non-empty name, or construction throws.
            lbl.Text = selectedChild.Name.Substring(0, 1);
        }
    }
}
