using GallaNix.Areas.SleepStats.Views;
using GallaNix.Infrastructure.Settings;
using XamarinForms.Core.Infrastructure.Navigation;
using XamarinForms.Core.ViewModels;

namespace GallaNix.Areas.Settings.ViewModels
{
    public sealed class ChartSettingsViewModel : ViewModelBase
    {
        /// <summary>
        /// Snapshot of every chart setting taken at construction. HasChanges compares against it,
        /// so turning a setting off and back on counts as no change.
        /// </summary>
        private readonly bool _isTotalSleepVisible;
        private readonly bool _isTotalSleepForLastPeriodVisible;
        private readonly bool _withTotalSleepLabels;

        private readonly bool _isNightSleepVisible;
        private readonly bool _isNightSleepForLastPeriodVisible;
        private readonly bool _withNightSleepLabels;

        private readonly bool _isDaySleepVisible;
        private readonly bool _isDaySleepForLastPeriodVisible;
        private readonly bool _withDaySleepLabels;

        private readonly bool _isWakeVisible;
        private readonly bool _isWakeForLastPeriodVisible;
        private readonly bool _withWakeLabels;

        public override void OnDisappearing()
        {
            // A refresh request is left for SleepStatsPage only when some setting differs from the
            // snapshot, so an unchanged visit costs no reload.
            if (HasChanges())
            {
                NavigationHelper.AddNavigationParameterByPageType(typeof(SleepStatsPage), "NeedRefreshData");
            }

            base.OnDisappearing();
        }

        /// <summary>
        /// Setters below write straight to ChartSettings. These fields are the only record of the
        /// values the page opened with.
        /// </summary>
        public ChartSettingsViewModel()
        {
            _isTotalSleepVisible = ChartSettings.IsTotalSleepVisible;
            _isTotalSleepForLastPeriodVisible = ChartSettings.IsTotalSleepForLastPeriodVisible;
            _withTotalSleepLabels = ChartSettings.IsTotalSleepLabelsVisible;

            _isNightSleepVisible = ChartSettings.IsNightSleepVisible;
            _isNightSleepForLastPeriodVisible = ChartSettings.IsNightSleepForLastPeriodVisible;
            _withNightSleepLabels = ChartSettings.IsNightSleepLabelsVisible;

            _isDaySleepVisible = ChartSettings.IsDaySleepVisible;
            _isDaySleepForLastPeriodVisible = ChartSettings.IsDaySleepForLastPeriodVisible;
            _withDaySleepLabels = ChartSettings.IsDaySleepLabelsVisible;

            _isWakeVisible = ChartSettings.IsWakeVisible;
            _isWakeForLastPeriodVisible = ChartSettings.IsWakeForLastPeriodVisible;
            _withWakeLabels = ChartSettings.IsWakeLabelsVisible;
        }

        #region -- Public properties --

        public bool IsTotalSleepVisible
        {
            get => ChartSettings.IsTotalSleepVisible;
            set
            {
                ChartSettings.IsTotalSleepVisible = value;
                OnPropertyChanged();

                // Hiding a series also clears its period average and labels. Turning the series
                // back on does not restore them, so the user must reenable each one.
                if (!value)
                {
                    // Assigned through the properties, not the fields, so the bound switches also
                    // get PropertyChanged.
                    IsTotalSleepForLastPeriodVisible = false;
                    IsTotalSleepLabelsVisible = false;
                }
            }
        }

        public bool IsTotalSleepForLastPeriodVisible
        {
            get => ChartSettings.IsTotalSleepForLastPeriodVisible;
            set
            {
                ChartSettings.IsTotalSleepForLastPeriodVisible = value;
                OnPropertyChanged();
            }
        }

        public bool IsTotalSleepLabelsVisible
        {
            get => ChartSettings.IsTotalSleepLabelsVisible;
            set
            {
                ChartSettings.IsTotalSleepLabelsVisible = value;
                OnPropertyChanged();
            }
        }


        public bool IsNightSleepVisible
        {
            get => ChartSettings.IsNightSleepVisible;
            set
            {
                ChartSettings.IsNightSleepVisible = value;
                OnPropertyChanged();

                if (!value)
                {
                    IsNightSleepForLastPeriodVisible = false;
                    IsNightSleepLabelsVisible = false;
                }
            }
        }

        public bool IsNightSleepForLastPeriodVisible
        {
            get => ChartSettings.IsNightSleepForLastPeriodVisible;
            set
            {
                ChartSettings.IsNightSleepForLastPeriodVisible = value;
                OnPropertyChanged();
            }
        }

        public bool IsNightSleepLabelsVisible
        {
            get => ChartSettings.IsNightSleepLabelsVisible;
            set
            {
                ChartSettings.IsNightSleepLabelsVisible = value;
                OnPropertyChanged();
            }
        }


        public bool IsDaySleepVisible
        {
            get => ChartSettings.IsDaySleepVisible;
            set
            {
                ChartSettings.IsDaySleepVisible = value;
                OnPropertyChanged();

                if (!value)
                {
                    IsDaySleepForLastPeriodVisible = false;
                    IsDaySleepLabelsVisible = false;
                }
            }
        }

        public bool IsDaySleepForLastPeriodVisible
        {
            get => ChartSettings.IsDaySleepForLastPeriodVisible;
            set
            {
                ChartSettings.IsDaySleepForLastPeriodVisible = value;
                OnPropertyChanged();
            }
        }

        public bool IsDaySleepLabelsVisible
        {
            get => ChartSettings.IsDaySleepLabelsVisible;
            set
            {
                ChartSettings.IsDaySleepLabelsVisible = value;
                OnPropertyChanged();
            }
        }


        public bool IsWakeVisible
        {
            get => ChartSettings.IsWakeVisible;
            set
            {
                ChartSettings.IsWakeVisible = value;
                OnPropertyChanged();

                if (!value)
                {
                    IsWakeForLastPeriodVisible = false;
                    IsWakeLabelsVisible = false;
                }
            }
        }

        public bool IsWakeForLastPeriodVisible
        {
            get => ChartSettings.IsWakeForLastPeriodVisible;
            set
            {
                ChartSettings.IsWakeForLastPeriodVisible = value;
                OnPropertyChanged();
            }
        }

        public bool IsWakeLabelsVisible
        {
            get => ChartSettings.IsWakeLabelsVisible;
            set
            {
                ChartSettings.IsWakeLabelsVisible = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region -- Private helpers --

        /// <summary>
        /// Every setting captured in the constructor must appear here. A setting left out would
        /// change without triggering a chart refresh.
        /// </summary>
        private bool HasChanges()
        {
            return _isTotalSleepVisible != ChartSettings.IsTotalSleepVisible ||
                   _isTotalSleepForLastPeriodVisible != ChartSettings.IsTotalSleepForLastPeriodVisible ||
                   _withTotalSleepLabels != ChartSettings.IsTotalSleepLabelsVisible ||
                   _isNightSleepVisible != ChartSettings.IsNightSleepVisible ||
                   _isNightSleepForLastPeriodVisible != ChartSettings.IsNightSleepForLastPeriodVisible ||
                   _withNightSleepLabels != ChartSettings.IsNightSleepLabelsVisible ||
                   _isDaySleepVisible != ChartSettings.IsDaySleepVisible ||
                   _isDaySleepForLastPeriodVisible != ChartSettings.IsDaySleepForLastPeriodVisible ||
                   _withDaySleepLabels != ChartSettings.IsDaySleepLabelsVisible ||
                   _isWakeVisible != ChartSettings.IsWakeVisible ||
                   _isWakeForLastPeriodVisible != ChartSettings.IsWakeForLastPeriodVisible ||
                   _withWakeLabels != ChartSettings.IsWakeLabelsVisible;
        }

        #endregion
    }
}
