/*
 * Code-behind for the application shell; the constructor loads its XAML, which is compiled at
 * build time.
 */
using GallaNix.Areas.Additional.Views;
using GallaNix.Areas.SleepList.Views;
using GallaNix.Areas.SleepStats.Views;
using GallaNix.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GallaNix.Areas
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppShell : Shell
    {
        public AppShell()
        {
            InitializeComponent();
        }
    }
}
