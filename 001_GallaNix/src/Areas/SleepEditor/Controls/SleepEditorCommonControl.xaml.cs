using Xamarin.Forms;

namespace GallaNix.Areas.SleepEditor.Controls
{
    public partial class SleepEditorCommonControl : Grid
    {
        public SleepEditorCommonControl()
        {
            // Builds the layout from markup; named children stay null until then.
            InitializeComponent();
        }

    }

}
