using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GallaNix.Extensions;
using Xamarin.Essentials;
using GallaNix.Controls;
using GallaNix.Areas.SleepEditor.ViewModels.Items;

namespace GallaNix.Areas.SleepEditor.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SleepEditorCommonControl : Grid
    {
    }
}
