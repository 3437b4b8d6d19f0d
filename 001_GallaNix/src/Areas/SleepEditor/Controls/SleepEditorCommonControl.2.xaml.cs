using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GallaNix.Areas.SleepEditor.Controls {
	[XamlFilePath("Areas/SleepEditor/Controls/SleepEditorCommonControl.xaml")]
	public partial class SleepEditorCommonControl : Grid {
		public SleepEditorCommonControl() {
			// Builds the child views from the XAML; named elements stay null until then.
			InitializeComponent();
		}
	}
}
