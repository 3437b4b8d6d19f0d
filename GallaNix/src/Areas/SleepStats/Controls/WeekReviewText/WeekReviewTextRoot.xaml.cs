using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GallaNix.Areas.SleepList.Models;
using GallaNix.Areas.SleepStats.Models;
using GallaNix.Areas.SleepStats.Models.ShortReview;
using GallaNix.DAL.Models.Norms;
using GallaNix.DAL.Models.Stats;
using GallaNix.DAL.Repositories;
using GallaNix.Infrastructure.Controls;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Infrastructure.Services;
using GallaNix.Infrastructure.Settings;
using GallaNix.Resources;
using Xamarin.Core.Infrastructure.Container;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GallaNix.Areas.SleepStats.Controls.WeekReviewText
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WeekReviewTextRoot : BaseSleepStatsControl
    {
        private readonly IStatisticFacade _statisticFacade;
        private readonly IShortReviewSettingsRepository _settingsRepository;

        public WeekReviewTextRoot()
        {
            InitializeComponent();
            _statisticFacade = FastContainer.Resolve<IStatisticFacade>();
            _settingsRepository = FastContainer.Resolve<IShortReviewSettingsRepository>();
            // Sets the initial week to today and the six days before it. EndDate alone drives what
            // UpdateControl loads.
            StartDate = DateTime.Today.AddDays(-6);
            EndDate = DateTime.Today;

            // The toolbar buttons and the swipes share the same commands, so both paths move the
            // week in the same way.
            toolbar.BackCommand = PrevIntervalCommand;
            toolbar.NextCommand = NextIntervalCommand;
            toolbar.AcceptPickerCommand = AcceptCommand;

            // The names look crossed over, but they are correct. A leftward swipe (swipeRight)
            // goes to the next week and a rightward swipe goes to the previous week, as when
            // paging forward.
            swipeRight.Command = NextIntervalCommand;
            swipeLeft.Command = PrevIntervalCommand;

            // Called without await, so the first load runs while construction finishes. Errors
            // from this call are not observed here.
            UpdateControl();

            // IsActive follows IsWeekReviewTextActive on whatever BindingContext this control
            // inherits.
            this.SetBinding(IsActiveProperty, new Binding("IsWeekReviewTextActive"));
        }

        /// <summary>
        /// A cached table counts as fresh for one minute after LastUpdate.
        /// </summary>
        protected override int FreeForUpdatesMinutes => 1;

        protected override async Task UpdateControl()
        {
            // The loading overlay spans all three rows and covers the toolbar during the load. It
            // is cleared only on success, so an exception would leave it running.
            ctrlLoading.IsRunning = true;
            // The week is always the seven days ending at EndDate, counted inclusively, so
            // AddDays(-6) rather than -7. The StartDate property is not read here.
            var dateStart = EndDate.AddDays(-6);
            var sleepsWithDate = await GetRawDataForPeriod(dateStart);
            var weekReviewData = new ShortReviewData()
            {
                Dates = sleepsWithDate.TakeLast(7).Select(x => x.Key).ToArray(),
                Rows = GetTableData(sleepsWithDate)
            };

            for (var i = 0; i < 7; i++)
            {
                // Assumes the raw data yields at least seven dates; fewer would leave Dates short
                // and this index would throw. Indices 0 to 6 map left to right onto ctrlHeader1 to
                // ctrlHeader7.
                GetHeaderControl(i).Date = weekReviewData.Dates[i];
            }

            // A new list replaces ItemsSource on every update, so the whole table is rebuilt and
            // does not update in place.
            collection.ItemsSource = weekReviewData.Rows;
            ctrlLoading.IsRunning = false;
            // Set last, so a failed load does not mark the data as fresh.
            LastUpdate = DateTime.Now;
        }

        private List<StatsShortReviewRow> GetTableData(IDictionary<DateTime, IDurationItem[]> sleepsWithDate)
        {
            var resultRows = new List<StatsShortReviewRow>();
            // Read once per rebuild, so every row in one table agrees on badges. A change to the
            // setting shows on the next update.
            var withColorBadges = SleepTableStatsSettings.ShowSleepIndicatorsOnStats;
            // Rows follow the parent's chosen order. Sorting comes before filtering, so disabled
            // settings never appear but do not alter the order of the rest.
            foreach (var setting in _settingsRepository.GetAll().OrderBy(x => x.Order).Where(x => x.IsEnabled))
            {
                StatsShortReviewRow row = null;
                // Type is stored as a number and cast here. A value with no matching case leaves
                // row null and is dropped below, so an unknown or future setting type adds no row
                // instead of failing.
                switch ((ShortReviewSettingsTypeEnum)setting.Type)
                {
                    case ShortReviewSettingsTypeEnum.TotalSleepAndWake:
                        row = _statisticFacade.GetStatsShortReviewRow(sleepsWithDate,
                            (items, _, _) => items.GetTotalSleepAndWakeStatistic(),
                            LocalizedResources.TotalSleepAndWakesDuration);
                        break;
                    case ShortReviewSettingsTypeEnum.TotalSleep:
                        row = _statisticFacade.GetStatsShortReviewRow(sleepsWithDate,
                            (items, age, norm) => items.GetTotalSleepStatistic(age, norm, withColorBadges),
                            LocalizedResources.TotalSleepDuration);
                        break;
                    case ShortReviewSettingsTypeEnum.TotalNightSleep:
                        row = _statisticFacade.GetStatsShortReviewRow(sleepsWithDate,
                            (items, age, norm) => items.GetTotalNightSleepStatistic(age, norm, withColorBadges),
                            LocalizedResources.NightSleep);
                        break;
                    case ShortReviewSettingsTypeEnum.AverageNightSleep:
                        row = _statisticFacade.GetStatsShortReviewRow(sleepsWithDate,
                            (items, _, _) => items.GetAverageNightSleepStatistic(),
                            LocalizedResources.Common_AverageNightSleep);
                        break;
                    case ShortReviewSettingsTypeEnum.TotalDaySleep:
                        row = _statisticFacade.GetStatsShortReviewRow(sleepsWithDate,
                            (items, age, norm) => items.GetTotalDaySleepStatistic(age, norm, withColorBadges),
                            LocalizedResources.DaySleep);
                        break;
                    case ShortReviewSettingsTypeEnum.AverageDaySleep:
                        row = _statisticFacade.GetStatsShortReviewRow(sleepsWithDate,
                            (items, _, _) => items.GetAverageDaySleepStatistic(),
                            LocalizedResources.Common_AverageDaySleep);
                        break;
                    case ShortReviewSettingsTypeEnum.DaySleepCount:
                        row = _statisticFacade.GetStatsShortReviewRow(sleepsWithDate,
                            (items, age, norm) => items.GetDaySleepCountStatistic(age, norm, withColorBadges),
                            LocalizedResources.DaySleepCount);
                        break;
                    case ShortReviewSettingsTypeEnum.TotalWake:
                        row = _statisticFacade.GetStatsShortReviewRow(sleepsWithDate,
                            (items, age, norm) => items.GetTotalWakeStatistic(age, norm, withColorBadges),
                            LocalizedResources.Wake);
                        break;
                    case ShortReviewSettingsTypeEnum.TotalNightWake:
                        row = _statisticFacade.GetStatsShortReviewRow(sleepsWithDate,
                            (items, _, _) => items.GetTotalNightWakeStatistic(),
                            LocalizedResources.Common_NightWake);
                        break;
                    case ShortReviewSettingsTypeEnum.AverageNightWake:
                        row = _statisticFacade.GetStatsShortReviewRow(sleepsWithDate,
                            (items, _, _) => items.GetAverageNightWakeStatistic(),
                            LocalizedResources.Common_AverageNightWake);
                        break;
                    case ShortReviewSettingsTypeEnum.TotalDayWake:
                        row = _statisticFacade.GetStatsShortReviewRow(sleepsWithDate,
                            (items, _, _) => items.GetTotalDayWakeStatistic(),
                            LocalizedResources.Common_DayWake);
                        break;
                    case ShortReviewSettingsTypeEnum.AverageDayWake:
                        row = _statisticFacade.GetStatsShortReviewRow(sleepsWithDate,
                            (items, _, _) => items.GetAverageDayWakeStatistic(),
                            LocalizedResources.Common_AverageDayWake);
                        break;
                    case ShortReviewSettingsTypeEnum.NightEventsCount:
                        row = _statisticFacade.GetStatsShortReviewRow(sleepsWithDate,
                            (items, _, _) => items.GetNightEventsCountStatistic(),
                            LocalizedResources.Common_NightSleepEventsCount);
                        break;
                    case ShortReviewSettingsTypeEnum.WakeBeforeNight:
                        row = _statisticFacade.GetStatsShortReviewRow(sleepsWithDate,
                            (items, _, _) => items.GetWakeBeforeNightStatistics(),
                            LocalizedResources.Statistics_WakeBeforeNight);
                        break;
                    case ShortReviewSettingsTypeEnum.WakeAfterNight:
                        row = _statisticFacade.GetStatsShortReviewRow(sleepsWithDate,
                            (items, _, _) => items.GetWakeAfterNightStatistics(),
                            LocalizedResources.Statistics_WakeAfterNight);
                        break;
                    case ShortReviewSettingsTypeEnum.AwakeningTime:
                        row = _statisticFacade.GetStatsShortReviewRow(sleepsWithDate,
                            (items, _, _) => items.GetAwakeningTimeStatistics(),
                            LocalizedResources.Common_Awakening);
                        break;
                    case ShortReviewSettingsTypeEnum.NightSleepBegin:
                        row = _statisticFacade.GetStatsShortReviewRow(sleepsWithDate,
                            (items, _, _) => items.GetNightSleepBeginStatistic(),
                            LocalizedResources.Sleep_begin);
                        break;
                    case ShortReviewSettingsTypeEnum.WakeBetween1And2Sleep:
                        row = _statisticFacade.GetStatsShortReviewRow(sleepsWithDate,
                            (items, _, _) => items.GetWakeBetween1And2DaySleepStatistic(),
                            LocalizedResources.WakeBetween1And2DaySleep);
                        break;
                    case ShortReviewSettingsTypeEnum.WakeBetween2And3Sleep:
                        row = _statisticFacade.GetStatsShortReviewRow(sleepsWithDate,
                            (items, _, _) => items.GetWakeBetween2And3DaySleepStatistic(),
                            LocalizedResources.WakeBetween2And3DaySleep);
                        break;
                    case ShortReviewSettingsTypeEnum.NightSleepCount:
                        row = _statisticFacade.GetStatsShortReviewRow(sleepsWithDate,
                            (items, _, _) => SleepListStatsHelper.GetNightSleepCountStatistic(items),
                            LocalizedResources.NightSleepCount);
                        break;
                }

                if (row != null)
                {
                    resultRows.Add(row);
                }
            }

            return resultRows;
        }

        /// <summary>
        /// Maps a column index to its header control. Any index outside 0 to 5, including a
        /// negative one, falls through to the last header instead of throwing.
        /// </summary>
        private DiagramDateHeaderControl GetHeaderControl(int index)
        {
            DiagramDateHeaderControl control;
            switch (index)
            {
                case 0:
                    control = ctrlHeader1;
                    break;
                case 1:
                    control = ctrlHeader2;
                    break;
                case 2:
                    control = ctrlHeader3;
                    break;
                case 3:
                    control = ctrlHeader4;
                    break;
                case 4:
                    control = ctrlHeader5;
                    break;
                case 5:
                    control = ctrlHeader6;
                    break;
                default:
                    control = ctrlHeader7;
                    break;
            }

            return control;
        }
    }
}
