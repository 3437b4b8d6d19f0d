/*
 * Edits the setting that controls whether the ratio diagram removes empty days. The value at
 * construction is remembered. SleepStatsPage is asked to refresh on leaving only if the value
 * differs from that snapshot.
 */
using GallaNix.Areas.SleepStats.Views;
using GallaNix.Infrastructure.Settings;
using XamarinForms.Core.Infrastructure.Navigation;
using XamarinForms.Core.ViewModels;

namespace GallaNix.Areas.Settings.ViewModels
{
    public class RatioDiagramSettingsViewModel : ViewModelBase
    {
        #region Fields
        private readonly bool _ratioDiagramRemoveEmptyDaysOriginal;
        #endregion


        #region Public methods
        public override void OnDisappearing()
        {
            // Toggling twice returns to the original value, so no refresh is queued.
            if (RemoveEmptyDays != _ratioDiagramRemoveEmptyDaysOriginal)
            {
                NavigationHelper.AddNavigationParameterByPageType(typeof(SleepStatsPage), "NeedRefreshData");
            }

            base.OnDisappearing();
        }

        public RatioDiagramSettingsViewModel()
        {
	        // The snapshot is taken once, so the comparison covers the whole visit to this page.
	        _ratioDiagramRemoveEmptyDaysOriginal = RemoveEmptyDays;
        }
        #endregion
        

        #region Properties
        public bool RemoveEmptyDays
        {
	        get => RatioDiagramSettings.RatioDiagramRemoveEmptyDays;

	        set
	        {
		        RatioDiagramSettings.RatioDiagramRemoveEmptyDays = value;
		        OnPropertyChanged(nameof(RemoveEmptyDays));
	        }
        }
		#endregion
		
		
    }
}
