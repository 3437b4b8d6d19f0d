using GallaNix.Areas.SleepList.ViewModels.Items;
using GallaNix.DAL.Models.Sleeps;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GallaNix.Areas.SleepList.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SleepListFutureItemControl : ContentView
    {
    }
}
