/*
 * Code-behind for a Xamarin.Forms view whose whole layout comes from its compiled XAML markup.
 */
using GallaNix.Resources;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GallaNix.Areas.SleepEditor.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SleepEditorEventsControl : ContentView
    {
        public SleepEditorEventsControl()
        {
            // Loads the child elements declared in the paired XAML file.
            InitializeComponent();
        }
    }
}
