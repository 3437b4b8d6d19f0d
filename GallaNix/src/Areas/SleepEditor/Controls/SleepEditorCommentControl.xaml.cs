/*
 * Grid-based control whose children and layout come from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GallaNix.Areas.SleepEditor.Controls
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class SleepEditorCommentControl : Grid
  {
    public SleepEditorCommentControl()
    {
      // Builds the XAML-defined children, which exist only after this call.
      InitializeComponent();
    }
  }
}
