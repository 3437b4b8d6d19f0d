using System;
using System.Windows.Input;
using Xamarin.Core.Interfaces;
using Xamarin.Core.Models;
using GallaNix.DAL.Models.Stats;
using XamarinForms.Core.Infrastructure.Interfaces;
using GallaNix.Resources;

namespace GallaNix.Areas.Settings.ViewModels.Items
{
    /// <summary>
    /// Row view model for one statistic in the settings list, wrapping a stored settings item and
    /// exposing its title, swipe action and drag state.
    /// </summary>
    public sealed class StatsSettingsItemViewModel : NotifyObject, IUiListItem, IDraggableItem
    {
        private bool _isFirst;
        private bool _isLast;
        private bool _isParentScrolledOrSwiped;

        /// <summary>
        /// Lets the view style the first and last rows differently; the owning list is expected to
        /// keep these flags current after reordering.
        /// </summary>
        public bool IsFirst
        {
            get { return _isFirst; }
            set { SetProperty(ref _isFirst, value); }
        }

        public bool IsLast
        {
            get { return _isLast; }
            set { SetProperty(ref _isLast, value); }
        }

        public StatsSettingsItemViewModel(SettingsItemDbBase item)
        {
            InnerItem = item;

            // Header is set only for the two known settings types; any other subclass leaves it
            // null, while an unknown type value inside a known subclass gives an empty string.
            switch (item)
            {
                case ShortReviewSettingsDb shortReviewSettingsDb:
                    // Type is stored as a number and cast to the enum; values with no case here
                    // fall through to an empty title rather than failing.
                    Header = (ShortReviewSettingsTypeEnum)shortReviewSettingsDb.Type switch
                    {
                        ShortReviewSettingsTypeEnum.TotalSleepAndWake => LocalizedResources.TotalSleepAndWakesDuration,
                        ShortReviewSettingsTypeEnum.TotalSleep => LocalizedResources.TotalSleepDuration,
                        ShortReviewSettingsTypeEnum.TotalDaySleep => LocalizedResources.DaySleep,
                        ShortReviewSettingsTypeEnum.AverageDaySleep => LocalizedResources.Common_AverageDaySleep,
                        ShortReviewSettingsTypeEnum.TotalNightSleep => LocalizedResources.NightSleep,
                        ShortReviewSettingsTypeEnum.AverageNightSleep => LocalizedResources.Common_AverageNightSleep,
                        ShortReviewSettingsTypeEnum.TotalWake => LocalizedResources.Wake,
                        ShortReviewSettingsTypeEnum.TotalDayWake => LocalizedResources.Common_DayWake,
                        ShortReviewSettingsTypeEnum.AverageDayWake => LocalizedResources.Common_AverageDayWake,
                        ShortReviewSettingsTypeEnum.TotalNightWake => LocalizedResources.Common_NightWake,
                        ShortReviewSettingsTypeEnum.AverageNightWake => LocalizedResources.Common_AverageNightWake,
                        ShortReviewSettingsTypeEnum.WakeAfterNight => LocalizedResources.Statistics_WakeAfterNight,
                        ShortReviewSettingsTypeEnum.WakeBeforeNight => LocalizedResources.Statistics_WakeBeforeNight,
                        ShortReviewSettingsTypeEnum.WakeBetween1And2Sleep => LocalizedResources.WakeBetween1And2DaySleep,
                        ShortReviewSettingsTypeEnum.WakeBetween2And3Sleep => LocalizedResources.WakeBetween2And3DaySleep,
                        ShortReviewSettingsTypeEnum.AwakeningTime => LocalizedResources.Common_Awakening,
                        ShortReviewSettingsTypeEnum.NightSleepBegin => LocalizedResources.Sleep_begin,
                        ShortReviewSettingsTypeEnum.NightEventsCount => LocalizedResources.Common_NightSleepEventsCount,
                        ShortReviewSettingsTypeEnum.DaySleepCount => LocalizedResources.DaySleepCount,
                        ShortReviewSettingsTypeEnum.NightSleepCount => LocalizedResources.NightSleepCount,
                        _ => string.Empty
                    };
                    break;
                case SleepListSettingsDb sleepListSettingsDb:
                    // This list covers fewer statistics than the short review list, so the two
                    // switches are not interchangeable when adding a new type.
                    Header = (SleepListSettingsTypeEnum)sleepListSettingsDb.Type switch
                    {
                        SleepListSettingsTypeEnum.TotalSleepAndWake => LocalizedResources.TotalSleepAndWakesDuration,
                        SleepListSettingsTypeEnum.TotalSleep => LocalizedResources.TotalSleepDuration,
                        SleepListSettingsTypeEnum.TotalDaySleep => LocalizedResources.DaySleep,
                        SleepListSettingsTypeEnum.AverageDaySleep => LocalizedResources.Common_AverageDaySleep,
                        SleepListSettingsTypeEnum.TotalNightSleep => LocalizedResources.NightSleep,
                        SleepListSettingsTypeEnum.AverageNightSleep => LocalizedResources.Common_AverageNightSleep,
                        SleepListSettingsTypeEnum.TotalWake => LocalizedResources.Wake,
                        SleepListSettingsTypeEnum.TotalDayWake => LocalizedResources.Common_DayWake,
                        SleepListSettingsTypeEnum.AverageDayWake => LocalizedResources.Common_AverageDayWake,
                        SleepListSettingsTypeEnum.TotalNightWake => LocalizedResources.Common_NightWake,
                        SleepListSettingsTypeEnum.AverageNightWake => LocalizedResources.Common_AverageNightWake,
                        SleepListSettingsTypeEnum.WakeAfterNight => LocalizedResources.Statistics_WakeAfterNight,
                        SleepListSettingsTypeEnum.WakeBeforeNight => LocalizedResources.Statistics_WakeBeforeNight,
                        SleepListSettingsTypeEnum.AwakeningTime => LocalizedResources.Common_Awakening,
                        SleepListSettingsTypeEnum.NightSleepBegin => LocalizedResources.Sleep_begin,
                        SleepListSettingsTypeEnum.DaySleepCount => LocalizedResources.DaySleepCount,
                        _ => string.Empty
                    };
                    break;
            }
        }

        public SettingsItemDbBase InnerItem { get; }
        public string Header { get; }

        /// <summary>
        /// Read straight from the stored item and never notified here, so after toggling
        /// InnerItem.IsEnabled the caller must refresh bindings for IsEnabled, SwipeText, AllowDrop
        /// and CanDrag.
        /// </summary>
        public bool IsEnabled => InnerItem.IsEnabled;

        /// <summary>
        /// The swipe label offers the opposite of the current state: an enabled row shows the
        /// disable verb.
        /// </summary>
        public string SwipeText => IsEnabled ? LocalizedResources.Disable_Verb : LocalizedResources.Enable_Verb;

        public ICommand DragStartingCommand { get; set; }
        public ICommand DropCompletedCommand { get; set; }
        public ICommand DropCommand { get; set; }
        public ICommand DragOverCommand { get; set; }

        /// <summary>
        /// A row accepts drops only while its own item is enabled and the list is idle, so disabled
        /// rows cannot become drop targets and dragging onto them is refused.
        /// </summary>
        public bool AllowDrop => InnerItem.IsEnabled && !IsParentScrolledOrSwiped;

        /// <summary>
        /// Uses the same rule as AllowDrop; keep the two in step so a row that can be dragged can
        /// also take a drop.
        /// </summary>
        public bool CanDrag => InnerItem.IsEnabled && !IsParentScrolledOrSwiped;

#region Swipe buttons
        public ICommand EnableDisableCommand { get; set; }

        public bool IsParentScrolledOrSwiped
        {
            get => _isParentScrolledOrSwiped;
            set
            {
                SetProperty(ref _isParentScrolledOrSwiped, value);
                // AllowDrop and CanDrag are computed from this flag without backing fields, so
                // change notifications for them are raised here by hand; without these calls bound
                // views keep the old drag and drop state after scrolling or swiping ends.
                OnPropertyChanged(nameof(AllowDrop));
                OnPropertyChanged(nameof(CanDrag));
            }
        }
#endregion
    }
}
