using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using NodaTime;
using Syncfusion.SfChart.XForms;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Core.Infrastructure;
using Xamarin.Core.Infrastructure.Container;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Infrastructure.Settings;
using GallaNix.Models;
using GallaNix.Resources;
using GallaNix.Areas.SleepList.Models;
using GallaNix.Areas.SleepStats.Infrastructure;
using GallaNix.Areas.SleepStats.Models.Stats.Base;

namespace GallaNix.Areas.SleepStats.Controls.Chart
{
    public partial class ChartRootControl : BaseSleepStatsControl
    {
        readonly IStatsChartFacade _chartFacade;

        public ChartRootControl()
        {
            InitializeComponent();

            _chartFacade = FastContainer.Resolve<IStatsChartFacade>();

            // The initial range ends today and starts the remembered number of days earlier. The
            // saved period is therefore a day offset, not an item count.
            StartDate = DateTime.Today.AddDays(-ChartSettings.LastSelectedPeriodForChart);
            EndDate = DateTime.Today;

            // The toolbar pickers are limited by the same maximum that this control reports
            // through MaximumDaysCount.
            toolbar.MaxInterval = MaximumDaysCount;
            toolbar.BackCommand = PrevIntervalCommand;
            toolbar.NextCommand = NextIntervalCommand;
            toolbar.AcceptStartPickerCommand = AcceptCommand;
            toolbar.AcceptEndPickerCommand = AcceptCommand;

            // A right swipe moves to the next interval and a left swipe to the previous one. This
            // is the reverse of the usual page-turn direction, so keep the pairing if gestures
            // change.
            swipeRight.Command = NextIntervalCommand;
            swipeLeft.Command = PrevIntervalCommand;

            TouchEffect.SetCommand(ctrlTotal, TapOnTotalCommand);
            TouchEffect.SetCommand(ctrlNight, TapOnNightSleepCommand);
            TouchEffect.SetCommand(ctrlDay, TapOnDaySleepCommand);
            TouchEffect.SetCommand(ctrlWake, TapOnWakeCommand);

            TouchEffect.SetCommand(ctrlTotalLast, TapOnTotalLastCommand);
            TouchEffect.SetCommand(ctrlNightLast, TapOnNightSleepLastCommand);
            TouchEffect.SetCommand(ctrlDayLast, TapOnDaySleepLastCommand);
            TouchEffect.SetCommand(ctrlWakeLast, TapOnWakeLastCommand);

            // Cards and series are synced to the persisted visibility flags before the first data
            // load, so the chart never draws lines that the user has turned off.
            CheckCardState();
            CheckCardStateLast();
            CheckSeriesVisibility();

            // The returned task is not awaited because constructors cannot await. Loading finishes
            // after construction completes.
            UpdateControl();

            this.SetBinding(IsActiveProperty, "IsChartActive");
        }

        /// <summary>
        /// Each access creates a new Command instance. These properties are read once in the
        /// constructor, so each card keeps the instance it received there.
        /// </summary>
        ICommand TapOnTotalCommand =>
            new Command(OnTapOnTotal);

        ICommand TapOnTotalLastCommand =>
            new Command(OnTapOnTotalLast);

        ICommand TapOnNightSleepCommand =>
            new Command(OnTapOnNightSleep);

        ICommand TapOnNightSleepLastCommand =>
            new Command(OnTapOnNightSleepLast);

        ICommand TapOnDaySleepCommand =>
            new Command(OnTapOnDaySleep);

        ICommand TapOnDaySleepLastCommand =>
            new Command(OnTapOnDaySleepLast);

        ICommand TapOnWakeCommand =>
            new Command(OnTapOnWake);

        ICommand TapOnWakeLastCommand =>
            new Command(OnTapOnWakeLast);

        /// <summary>
        /// Each tap toggles one persisted flag and then re-syncs the cards and series. IsInProgress
        /// drops repeated taps that arrive while a toggle is being applied.
        /// </summary>
        void OnTapOnTotal()
        {
            if (IsInProgress)
            {
                return;
            }

            IsInProgress = true;

            ChartSettings.IsTotalSleepVisible = !ChartSettings.IsTotalSleepVisible;

            CheckCardState();
            CheckSeriesVisibility();

            IsInProgress = false;
        }

        /// <summary>
        /// Cards for the previous period only refresh their own state through CheckCardStateLast,
        /// but series visibility covers both periods.
        /// </summary>
        void OnTapOnTotalLast()
        {
            if (IsInProgress)
            {
                return;
            }

            IsInProgress = true;

            ChartSettings.IsTotalSleepForLastPeriodVisible = !ChartSettings.IsTotalSleepForLastPeriodVisible;

            CheckCardStateLast();
            CheckSeriesVisibility();

            IsInProgress = false;
        }

        void OnTapOnNightSleep()
        {
            if (IsInProgress)
            {
                return;
            }

            IsInProgress = true;

            ChartSettings.IsNightSleepVisible = !ChartSettings.IsNightSleepVisible;

            CheckCardState();
            CheckSeriesVisibility();

            IsInProgress = false;
        }

        void OnTapOnNightSleepLast()
        {
            if (IsInProgress)
            {
                return;
            }

            IsInProgress = true;

            ChartSettings.IsNightSleepForLastPeriodVisible = !ChartSettings.IsNightSleepForLastPeriodVisible;

            CheckCardStateLast();
            CheckSeriesVisibility();

            IsInProgress = false;
        }

        void OnTapOnDaySleep()
        {
            if (IsInProgress)
            {
                return;
            }

            IsInProgress = true;

            ChartSettings.IsDaySleepVisible = !ChartSettings.IsDaySleepVisible;

            CheckCardState();
            CheckSeriesVisibility();

            IsInProgress = false;
        }

        void OnTapOnDaySleepLast()
        {
            if (IsInProgress)
            {
                return;
            }

            IsInProgress = true;

            ChartSettings.IsDaySleepForLastPeriodVisible = !ChartSettings.IsDaySleepForLastPeriodVisible;

            CheckCardStateLast();
            CheckSeriesVisibility();

            IsInProgress = false;
        }

        void OnTapOnWake()
        {
            if (IsInProgress)
            {
                return;
            }

            IsInProgress = true;

            ChartSettings.IsWakeVisible = !ChartSettings.IsWakeVisible;

            CheckCardState();
            CheckSeriesVisibility();

            IsInProgress = false;
        }

        void OnTapOnWakeLast()
        {
            if (IsInProgress)
            {
                return;
            }

            IsInProgress = true;

            ChartSettings.IsWakeForLastPeriodVisible = !ChartSettings.IsWakeForLastPeriodVisible;

            CheckCardStateLast();
            CheckSeriesVisibility();

            IsInProgress = false;
        }

        /// <summary>
        /// Flags may have changed while the screen was hidden, so cards and series are re-synced
        /// from ChartSettings on each appearance.
        /// </summary>
        public override void OnAppearing()
        {
            CheckCardState();
            CheckCardStateLast();
            CheckSeriesVisibility();
        }

        protected override int MinimumDaysCount => 1;

        protected override int MaximumDaysCount => 30;

        #region Binding

        public ObservableCollection<ChartDataItem> ChartData
        {
            get => (ObservableCollection<ChartDataItem>)GetValue(ChartDataProperty);
            set => SetValue(ChartDataProperty, value);
        }

        public FormattedString EndPickerHeader
        {
            get => (FormattedString)GetValue(EndPickerHeaderProperty);
            set => SetValue(EndPickerHeaderProperty, value);
        }

        #endregion

        protected override async Task UpdateControl()
        {
            ctrlLoading.IsRunning = true;

            // daysCount is the number of whole days between StartDate and EndDate, so a range of 1
            // to 7 March gives 6, not 7. The previous period and its header are shifted back by
            // one more day, the range's length.
            var daysCount = NodaTimeHelper.GetPeriod(StartDate, EndDate, PeriodUnits.Days).Days;

            lblHeaderCurrentPeriod.Text = $"{LocalizedResources.SleepStats_Table_Median} ({StringHelper.GetDatePeriodHeader(StartDate, EndDate)})";

            // The comparison header uses the same shift as the per-day lookup below, so the label
            // always names exactly the days whose data fills the previous-period series and cards.
            lblCurrentLastPeriod.Text = $"{LocalizedResources.SleepStats_Table_Median} ({StringHelper.GetDatePeriodHeader(StartDate.AddDays(-daysCount - 1), EndDate.AddDays(-daysCount - 1))})";

            // Axis labels get denser as the range grows. Up to a week is shown flat with every day
            // labelled, up to two weeks is rotated, and beyond that only every second day is
            // labelled, so 30 days fit without overlap.
            if(daysCount <= 7)
            {
                primaryAxis.Interval = 1;
                primaryAxis.LabelRotationAngle = 0;
            }
            else if(daysCount <= 14)
            {
                primaryAxis.Interval = 1;
                primaryAxis.LabelRotationAngle = -45;
            }
            else
            {
                primaryAxis.Interval = 2;
                primaryAxis.LabelRotationAngle = -45;
            }

            // These lists only size their initial capacity from daysCount. Each day may add any
            // number of durations, so their final length is not tied to the day count.
            var totalDurations = new List<TimeSpan>(daysCount);
            var totalDurationsPrev = new List<TimeSpan>(daysCount);
            var dayDurations = new List<TimeSpan>(daysCount);
            var dayDurationsPrev = new List<TimeSpan>(daysCount);
            var nightDurations = new List<TimeSpan>(daysCount);
            var nightDurationsPrev = new List<TimeSpan>(daysCount);
            var wakeDurations = new List<TimeSpan>(daysCount);
            var wakeDurationsPrev = new List<TimeSpan>(daysCount);

            var tempItems = new List<ChartDataItem>();

            // The cursor is captured by the background lambda and advanced there. It must not be
            // read on the UI thread until the awaited task completes.
            var day = StartDate;

            // Day-by-day sleep list generation runs off the UI thread. Nothing inside the loop
            // touches controls; all UI updates happen after the await.
            await Task.Run(() =>
            {
                // The loop is inclusive of EndDate, so it produces daysCount + 1 items. Example: 1
                // to 7 March gives 7 chart points.
                while (day <= EndDate)
                {
                    // Each day is processed independently. Median inputs are collected as raw
                    // durations across the whole range, rather than as per-day medians.
                    var durations = SleepFacade.GenerateSleepList(new SleepListCriteria { Date = day, ChildId = CacheService.SelectedChild.Id });

                    var item = new ChartDataItem
                    {
                        Date = day,
                        TotalSleepMinutes = GetTotalSleepDurationInMinutes(durations),
                        NightSleepMinutes = GetNightSleepDurationInMinutes(durations),
                        DaySleepMinutes = GetDaySleepDurationInMinutes(durations),
                        WakeMinutes = GetWakeDurationInMinutes(durations)
                    };

                    totalDurations.AddRange(CalculateTotalSleepMedian(durations));
                    dayDurations.AddRange(CalculateDaySleepMedian(durations));
                    nightDurations.AddRange(CalculateNightSleepMedian(durations));
                    wakeDurations.AddRange(CalculateWakeMedian(durations));

                    // The matching day in the previous period is offset by the range's length, the
                    // same shift used for the previous-period header.
                    var dayPrev = day.AddDays(-daysCount - 1);

                    var durationsPrev = SleepFacade.GenerateSleepList(new SleepListCriteria { Date = dayPrev, ChildId = CacheService.SelectedChild.Id });

                    item.TotalSleepMinutesPrev = GetTotalSleepDurationInMinutes(durationsPrev);
                    totalDurationsPrev.AddRange(CalculateTotalSleepMedian(durationsPrev));

                    item.NightSleepMinutesPrev = GetNightSleepDurationInMinutes(durationsPrev);
                    nightDurationsPrev.AddRange(CalculateNightSleepMedian(durationsPrev));

                    item.DaySleepMinutesPrev = GetDaySleepDurationInMinutes(durationsPrev);
                    dayDurationsPrev.AddRange(CalculateDaySleepMedian(durationsPrev));

                    item.WakeMinutesPrev = GetWakeDurationInMinutes(durationsPrev);
                    wakeDurationsPrev.AddRange(CalculateWakeMedian(durationsPrev));

                    tempItems.Add(item);

                    day = day.AddDays(1);
                }
            });

            // The collection is replaced as a whole instead of being filled item by item, so the
            // chart receives one change notification after all days are computed.
            ChartData = new ObservableCollection<ChartDataItem>(tempItems);

            // Each card shows the median over all collected durations for the range, not the
            // median of daily totals.
            ctrlTotal.Value = new StatisticTimeSpanValue(SleepStatsHelper.GetMedianTimeSpanValue(totalDurations), IndicatorColorType.NoIndicator);
            ctrlTotalLast.Value = new StatisticTimeSpanValue(SleepStatsHelper.GetMedianTimeSpanValue(totalDurationsPrev), IndicatorColorType.NoIndicator);
            ctrlDay.Value = new StatisticTimeSpanValue(SleepStatsHelper.GetMedianTimeSpanValue(dayDurations), IndicatorColorType.NoIndicator);
            ctrlDayLast.Value = new StatisticTimeSpanValue(SleepStatsHelper.GetMedianTimeSpanValue(dayDurationsPrev), IndicatorColorType.NoIndicator);
            ctrlNight.Value = new StatisticTimeSpanValue(SleepStatsHelper.GetMedianTimeSpanValue(nightDurations), IndicatorColorType.NoIndicator);
            ctrlNightLast.Value = new StatisticTimeSpanValue(SleepStatsHelper.GetMedianTimeSpanValue(nightDurationsPrev), IndicatorColorType.NoIndicator);
            ctrlWake.Value = new StatisticTimeSpanValue(SleepStatsHelper.GetMedianTimeSpanValue(wakeDurations), IndicatorColorType.NoIndicator);
            ctrlWakeLast.Value = new StatisticTimeSpanValue(SleepStatsHelper.GetMedianTimeSpanValue(wakeDurationsPrev), IndicatorColorType.NoIndicator);

            // The vertical maximum is recomputed after ChartData is replaced, since it is derived
            // from the newly loaded values.
            secondaryAxis.Maximum = GetMaximumValue();

            seriesTotal.DataMarker.ShowLabel = ChartSettings.IsTotalSleepLabelsVisible;
            seriesNight.DataMarker.ShowLabel = ChartSettings.IsNightSleepLabelsVisible;
            seriesDay.DataMarker.ShowLabel = ChartSettings.IsDaySleepLabelsVisible;
            seriesWake.DataMarker.ShowLabel = ChartSettings.IsWakeLabelsVisible;

            ctrlLoading.IsRunning = false;

            // LastUpdate is set only after a full successful pass. An exception above leaves it
            // unchanged and the loading indicator running.
            LastUpdate = DateTime.Now;
        }

        protected override void UpdateHeader()
        {
            var formattedStartPicker = new FormattedString();
            var formattedEndPicker = new FormattedString();

            // The year is added on a second line only when the range crosses a year boundary.
            // Otherwise both pickers show just the day and month.
            if (StartDate.Year != EndDate.Year)
            {
                formattedStartPicker.Spans.Add(new XamarinForms.Core.Builders.SpanBuilder(string.Format("{0:dd MMM}", StartDate)).WithBold()
                    .SetFontSize(FontSizes.CaptionFontSize)
                    .SetTextColor(Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark)
                    .GetSpan());
                formattedStartPicker.Spans.Add(new XamarinForms.Core.Builders.SpanBuilder(Environment.NewLine).GetSpan());
                formattedStartPicker.Spans.Add(new XamarinForms.Core.Builders.SpanBuilder(StartDate.ToString("yyyy")).SetFontSize(FontSizes.BodyFontSize)
                    .SetTextColor(Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark)
                    .GetSpan());

                formattedEndPicker.Spans.Add(new XamarinForms.Core.Builders.SpanBuilder(string.Format("{0:dd MMM}", EndDate)).WithBold()
                    .SetFontSize(FontSizes.CaptionFontSize)
                    .SetTextColor(Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark)
                    .GetSpan());
                formattedEndPicker.Spans.Add(new XamarinForms.Core.Builders.SpanBuilder(Environment.NewLine).GetSpan());
                formattedEndPicker.Spans.Add(new XamarinForms.Core.Builders.SpanBuilder(EndDate.ToString("yyyy")).SetFontSize(FontSizes.BodyFontSize)
                    .SetTextColor(Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark)
                    .GetSpan());
            }
            else
            {
                formattedStartPicker.Spans.Add(new XamarinForms.Core.Builders.SpanBuilder(string.Format("{0:dd MMM}", StartDate)).WithBold()
                    .SetFontSize(FontSizes.CaptionFontSize)
                    .SetTextColor(Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark)
                    .GetSpan());

                formattedEndPicker.Spans.Add(new XamarinForms.Core.Builders.SpanBuilder(string.Format("{0:dd MMM}", EndDate)).WithBold()
                    .SetFontSize(FontSizes.CaptionFontSize)
                    .SetTextColor(Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark)
                    .GetSpan());
            }

            Header = formattedStartPicker;

            EndPickerHeader = formattedEndPicker;
        }
    }
}
