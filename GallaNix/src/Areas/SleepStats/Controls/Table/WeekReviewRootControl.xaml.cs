using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GallaNix.Areas.SleepList.Models;
using GallaNix.Areas.SleepStats.Controls.WeekReview;
using GallaNix.Areas.SleepStats.Models;
using GallaNix.Areas.SleepStats.Models.ShortReview;
using GallaNix.DAL.Models.Norms;
using GallaNix.DAL.Models.Stats;
using GallaNix.DAL.Repositories;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Infrastructure.Services;
using GallaNix.Resources;
using Xamarin.Forms;
using XamarinForms.Core.Builders;
using Xamarin.Core.Infrastructure.Container;
using GallaNix.Infrastructure.Settings;

namespace GallaNix.Areas.SleepStats.Controls.Table
{
    public partial class WeekReviewRootControl : BaseSleepStatsControl
    {
        #region Bindable properties

        /// <summary>
        /// Until UpdateHeader runs, the end picker header holds the default empty FormattedString.
        /// </summary>
        public static readonly BindableProperty EndPickerHeaderProperty = BindableProperty.Create(nameof(EndPickerHeader), typeof(FormattedString), typeof(WeekReviewRootControl), new FormattedString());

        #endregion

        #region Services

        private readonly IStatisticFacade _statisticFacade;
        private readonly IShortReviewSettingsRepository _settingsRepository;

        #endregion

        /// <summary>
        /// Builds both picker headers from StartDate and EndDate, then assigns them to Header and
        /// EndPickerHeader. The toolbar reads them through bindings.
        /// </summary>
        protected override void UpdateHeader()
        {
            var start = new FormattedString();
            var end = new FormattedString();

            // The year is shown only when the range crosses a year boundary. Each picker header
            // then becomes two lines, with the bold date above and the year below; otherwise each
            // header is a single bold date.
            if (StartDate.Year != EndDate.Year)
            {
                start.Spans.Add(new SpanBuilder($"{StartDate:dd MMM}").WithBold().SetFontSize(FontSizes.CaptionFontSize).SetTextColor(Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark).GetSpan());
                start.Spans.Add(new SpanBuilder(Environment.NewLine).GetSpan());
                start.Spans.Add(new SpanBuilder($"{StartDate:yyyy}").SetFontSize(FontSizes.BodyFontSize).SetTextColor(Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark).GetSpan());

                end.Spans.Add(new SpanBuilder($"{EndDate:dd MMM}").WithBold().SetFontSize(FontSizes.CaptionFontSize).SetTextColor(Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark).GetSpan());
                end.Spans.Add(new SpanBuilder(Environment.NewLine).GetSpan());
                end.Spans.Add(new SpanBuilder($"{EndDate:yyyy}").SetFontSize(FontSizes.BodyFontSize).SetTextColor(Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark).GetSpan());
            }
            else
            {
                start.Spans.Add(new SpanBuilder($"{StartDate:dd MMM}").WithBold().SetFontSize(FontSizes.CaptionFontSize).SetTextColor(Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark).GetSpan());
                end.Spans.Add(new SpanBuilder($"{EndDate:dd MMM}").WithBold().SetFontSize(FontSizes.CaptionFontSize).SetTextColor(Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark).GetSpan());
            }

            Header = start;
            EndPickerHeader = end;
        }

        public WeekReviewRootControl()
        {
            InitializeComponent();
            _statisticFacade = FastContainer.Resolve<IStatisticFacade>();
            _settingsRepository = FastContainer.Resolve<IShortReviewSettingsRepository>();

            // The stored period is subtracted from today. With a setting of 7 and today the 10th,
            // the start is the 3rd and the end is the 10th.
            StartDate = DateTime.Today.AddDays(-SleepTableStatsSettings.LastSelectedPeriodForShortReview);
            EndDate = DateTime.Today;

            // The toolbar caps the picked interval at the same 14 days this control declares as
            // its maximum. Changing MaximumDaysCount therefore also changes the picker limit.
            toolbar.MaxInterval = MaximumDaysCount;
            toolbar.BackCommand = PrevIntervalCommand;
            toolbar.NextCommand = NextIntervalCommand;
            // Both pickers share AcceptCommand, so confirming either date runs the same accept
            // handling.
            toolbar.AcceptStartPickerCommand = AcceptCommand;
            toolbar.AcceptEndPickerCommand = AcceptCommand;
            // The field names follow the navigation, not the gesture. swipeRight is the recognizer
            // with Direction="Left", so a left swipe moves to the next interval. swipeLeft handles
            // a right swipe and moves back.
            swipeRight.Command = NextIntervalCommand;
            swipeLeft.Command = PrevIntervalCommand;

            UpdateControl();

            // IsActive follows IsWeekReviewActive on whatever BindingContext this control
            // inherits. The binding resolves only once that context is set.
            SetBinding(IsActiveProperty, new Binding("IsWeekReviewActive"));
        }

        #region Overrides

        /// <summary>
        /// These overrides bound the selectable range to between 2 and 14 days. They also set a
        /// one-minute freshness window for updates.
        /// </summary>
        protected override int FreeForUpdatesMinutes => 1;
        protected override int MaximumDaysCount => 14;
        protected override int MinimumDaysCount => 2;

        #endregion

        #region Bindable properties

        public FormattedString EndPickerHeader
        {
            get => (FormattedString) GetValue(EndPickerHeaderProperty);
            set => SetValue(EndPickerHeaderProperty, value);
        }

        #endregion

        /// <summary>
        /// The spinner is turned on before the data load and turned off only after the rows are
        /// bound. LastUpdate is stamped last, so it records when the displayed rows were actually
        /// produced.
        /// </summary>
        protected override async Task UpdateControl()
        {
            ctrlLoading.IsRunning = true;
            // Only StartDate is passed here.
            var sleepsWithDate = await GetRawDataForPeriod(StartDate);
            var data = new TableData
            {
                Rows = GetTableData(sleepsWithDate),
            };
            // Assigning a new list replaces the whole item set, so every row control is rebuilt
            // from the template on each update.
            BindableLayout.SetItemsSource(collection, data.Rows);
            ctrlLoading.IsRunning = false;
            LastUpdate = DateTime.Now;
        }

        /// <summary>
        /// Builds one row per enabled setting, ordered by the setting's Order value. Disabled
        /// settings are skipped. A type with no matching case leaves the row null, and that setting
        /// adds nothing. If no settings exist or none are enabled, the result is an empty list and
        /// the panel shows no rows.
        /// </summary>
        private List<StatsShortReviewRow> GetTableData(IDictionary<DateTime, IDurationItem[]> sleepsWithDate)
        {
            var rows = new List<StatsShortReviewRow>();
            // This flag is read once per build, so every row in one refresh uses the same badge
            // choice, even if the setting changes mid-build.
            var withColorBadges = SleepTableStatsSettings.ShowSleepIndicatorsOnStats;
            // Rows appear in the user's chosen order, because the list is sorted here rather than
            // in the template.
            foreach (var setting in _settingsRepository.GetAll().OrderBy(x => x.Order))
                if (setting.IsEnabled)
                {
                    StatsShortReviewRow row = null;
                    // The stored Type is an integer cast to the enum. A value outside the listed
                    // cases falls through and produces no row.
                    switch ((ShortReviewSettingsTypeEnum)setting.Type)
                    {
                        case ShortReviewSettingsTypeEnum.TotalSleepAndWake:
                            // Lambdas that discard age and norm produce plain statistics. Only the
                            // total sleep, night sleep, day sleep, day sleep count and total wake
                            // rows receive age, norm and the badge flag.
                            row = _statisticFacade.GetStatsShortReviewRow(sleepsWithDate, (items, _, _) => SleepListStatsHelper.GetTotalSleepAndWakeStatistic(items), LocalizedResources.TotalSleepAndWakesDuration);
                            break;
                        case ShortReviewSettingsTypeEnum.TotalSleep:
                            row = _statisticFacade.GetStatsShortReviewRow(sleepsWithDate, (items, age, norm) => SleepListStatsHelper.GetTotalSleepStatistic(items, age, norm, withColorBadges), LocalizedResources.TotalSleepDuration);
                            break;
                        case ShortReviewSettingsTypeEnum.TotalNightSleep:
                            row = _statisticFacade.GetStatsShortReviewRow(sleepsWithDate, (items, age, norm) => SleepListStatsHelper.GetTotalNightSleepStatistic(items, age, norm, withColorBadges), LocalizedResources.NightSleep);
                            break;
                        case ShortReviewSettingsTypeEnum.AverageNightSleep:
                            row = _statisticFacade.GetStatsShortReviewRow(sleepsWithDate, (items, _, _) => SleepListStatsHelper.GetAverageNightSleepStatistic(items), LocalizedResources.Common_AverageNightSleep);
                            break;
                        case ShortReviewSettingsTypeEnum.TotalDaySleep:
                            row = _statisticFacade.GetStatsShortReviewRow(sleepsWithDate, (items, age, norm) => SleepListStatsHelper.GetTotalDaySleepStatistic(items, age, norm, withColorBadges), LocalizedResources.DaySleep);
                            break;
                        case ShortReviewSettingsTypeEnum.AverageDaySleep:
                            row = _statisticFacade.GetStatsShortReviewRow(sleepsWithDate, (items, _, _) => SleepListStatsHelper.GetAverageDaySleepStatistic(items), LocalizedResources.Common_AverageDaySleep);
                            break;
                        case ShortReviewSettingsTypeEnum.DaySleepCount:
                            row = _statisticFacade.GetStatsShortReviewRow(sleepsWithDate, (items, age, norm) => SleepListStatsHelper.GetDaySleepCountStatistic(items, age, norm, withColorBadges), LocalizedResources.DaySleepCount);
                            break;
                        case ShortReviewSettingsTypeEnum.TotalWake:
                            row = _statisticFacade.GetStatsShortReviewRow(sleepsWithDate, (items, age, norm) => SleepListStatsHelper.GetTotalWakeStatistic(items, age, norm, withColorBadges), LocalizedResources.Wake);
                            break;
                        case ShortReviewSettingsTypeEnum.TotalNightWake:
                            row = _statisticFacade.GetStatsShortReviewRow(sleepsWithDate, (items, _, _) => SleepListStatsHelper.GetTotalNightWakeStatistic(items), LocalizedResources.Common_NightWake);
                            break;
                        case ShortReviewSettingsTypeEnum.AverageNightWake:
                            row = _statisticFacade.GetStatsShortReviewRow(sleepsWithDate, (items, _, _) => SleepListStatsHelper.GetAverageNightWakeStatistic(items), LocalizedResources.Common_AverageNightWake);
                            break;
                        case ShortReviewSettingsTypeEnum.TotalDayWake:
                            row = _statisticFacade.GetStatsShortReviewRow(sleepsWithDate, (items, _, _) => SleepListStatsHelper.GetTotalDayWakeStatistic(items), LocalizedResources.Common_DayWake);
                            break;
                        case ShortReviewSettingsTypeEnum.AverageDayWake:
                            row = _statisticFacade.GetStatsShortReviewRow(sleepsWithDate, (items, _, _) => SleepListStatsHelper.GetAverageDayWakeStatistic(items), LocalizedResources.Common_AverageDayWake);
                            break;
                        case ShortReviewSettingsTypeEnum.NightEventsCount:
                            row = _statisticFacade.GetStatsShortReviewRow(sleepsWithDate, (items, _, _) => SleepListStatsHelper.GetNightEventsCountStatistic(items), LocalizedResources.Common_NightSleepEventsCount);
                            break;
                        case ShortReviewSettingsTypeEnum.WakeBeforeNight:
                            row = _statisticFacade.GetStatsShortReviewRow(sleepsWithDate, (items, _, _) => SleepListStatsHelper.GetWakeBeforeNightStatistics(items), LocalizedResources.Statistics_WakeBeforeNight);
                            break;
                        case ShortReviewSettingsTypeEnum.WakeAfterNight:
                            row = _statisticFacade.GetStatsShortReviewRow(sleepsWithDate, (items, _, _) => SleepListStatsHelper.GetWakeAfterNightStatistics(items), LocalizedResources.Statistics_WakeAfterNight);
                            break;
                        case ShortReviewSettingsTypeEnum.AwakeningTime:
                            row = _statisticFacade.GetStatsShortReviewRow(sleepsWithDate, (items, _, _) => SleepListStatsHelper.GetAwakeningTimeStatistics(items), LocalizedResources.Common_Awakening);
                            break;
                        case ShortReviewSettingsTypeEnum.NightSleepBegin:
                            row = _statisticFacade.GetStatsShortReviewRow(sleepsWithDate, (items, _, _) => SleepListStatsHelper.GetNightSleepBeginStatistic(items), LocalizedResources.Sleep_begin);
                            break;
                        case ShortReviewSettingsTypeEnum.WakeBetween1And2Sleep:
                            row = _statisticFacade.GetStatsShortReviewRow(sleepsWithDate, (items, _, _) => SleepListStatsHelper.GetWakeBetween1And2DaySleepStatistic(items), LocalizedResources.WakeBetween1And2DaySleep);
                            break;
                        case ShortReviewSettingsTypeEnum.WakeBetween2And3Sleep:
                            row = _statisticFacade.GetStatsShortReviewRow(sleepsWithDate, (items, _, _) => SleepListStatsHelper.GetWakeBetween2And3DaySleepStatistic(items), LocalizedResources.WakeBetween2And3DaySleep);
                            break;
                        case ShortReviewSettingsTypeEnum.NightSleepCount:
                            row = _statisticFacade.GetStatsShortReviewRow(sleepsWithDate, (items, _, _) => SleepListStatsHelper.GetNightSleepCountStatistic(items), LocalizedResources.NightSleepCount);
                            break;
                    }
                    if (row != null)
                        rows.Add(row);
                }

            return rows;
        }
    }
}
