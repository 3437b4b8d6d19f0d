/*
 * Code-behind for a content view compiled from XAML; its constructor only builds the markup.
 */
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using GallaNix.Areas.SleepStats.Models.Stats.Base;

namespace GallaNix.Areas.SleepList.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SleepListTileStatItemView : ContentView
    {
        public SleepListTileStatItemView()
        {
            // Creates the view's child elements from the compiled XAML.
            InitializeComponent();
        }
    }
}
