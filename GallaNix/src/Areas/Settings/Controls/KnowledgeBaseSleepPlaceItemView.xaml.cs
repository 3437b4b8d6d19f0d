/*
 * Swipe row that sets IsParentScrolledOrSwiped on its bound item view model when a swipe starts
 * and clears it when the swipe ends.
 */
using Xamarin.Forms;

namespace GallaNix.Areas.Settings.Controls
{
    public partial class KnowledgeBaseSleepPlaceItemView : SwipeView
    {
        public KnowledgeBaseSleepPlaceItemView()
        {
            InitializeComponent();

            SwipeStarted += OnSwipeStarted;
            SwipeEnded += OnSwipeEnded;
        }

        /// <summary>
        /// BindingContext must be a KbSleepPlaceItemViewModel: any other type throws
        /// InvalidCastException, and null throws NullReferenceException.
        /// </summary>
        private void OnSwipeStarted(object sender, SwipeStartedEventArgs e)
        {
            ((Additional.ViewModels.Items.KbSleepPlaceItemViewModel)BindingContext).IsParentScrolledOrSwiped = true;
        }

        private void OnSwipeEnded(object sender, SwipeEndedEventArgs e)
        {
            ((Additional.ViewModels.Items.KbSleepPlaceItemViewModel)BindingContext).IsParentScrolledOrSwiped = false;
        }
    }
}
