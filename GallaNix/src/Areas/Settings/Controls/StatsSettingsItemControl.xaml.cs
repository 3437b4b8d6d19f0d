/*
 * Swipeable settings row that sets IsParentScrolledOrSwiped on its StatsSettingsItemViewModel
 * binding context to true when a swipe starts and back to false when it ends.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GallaNix.Areas.Settings.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StatsSettingsItemControl : SwipeView
    {
        public StatsSettingsItemControl()
        {
            InitializeComponent();
            this.SwipeStarted += OnSwipeStarted;
            this.SwipeEnded += OnSwipeEnded;
        }

        /// <summary>
        /// Both handlers cast BindingContext directly, so a context of another type throws
        /// InvalidCastException and a null context throws NullReferenceException.
        /// </summary>
        void OnSwipeEnded(System.Object sender, Xamarin.Forms.SwipeEndedEventArgs e)
        {
            ((ViewModels.Items.StatsSettingsItemViewModel)BindingContext).IsParentScrolledOrSwiped = false;
        }

        void OnSwipeStarted(object sender, Xamarin.Forms.SwipeStartedEventArgs e)
        {
            ((ViewModels.Items.StatsSettingsItemViewModel)BindingContext).IsParentScrolledOrSwiped = true;
        }
    }
}
