#nullable enable
using GallaNix.Areas.SleepList.Models;
using GallaNix.Areas.SleepStats.Models.DiagramMonth;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Infrastructure.Settings;
using GallaNix.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Core.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GallaNix.Areas.SleepStats.Controls.SleepWakeRelation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SleepWakeRelationRoot : BaseSleepStatsControl
    {
        public static readonly BindableProperty EndPickerHeaderProperty = BindableProperty.Create(nameof(EndPickerHeader), typeof(FormattedString), typeof(SleepWakeRelationRoot), new FormattedString(), BindingMode.OneWay);

        protected override int MinimumDaysCount => 1;
        protected override int MaximumDaysCount => 60;

        protected override async Task UpdateControl()
        {
            ctrlLoading.IsRunning = true;
            // Only StartDate is passed here, so the span of days fetched depends on how the base
            // class derives the period from it.
            var data = await GetRawDataForPeriod(StartDate);
            // Replacing the items source rebuilds every day row in the stack.
            BindableLayout.SetItemsSource(stk, GetDiagramMonthData(data));
            ctrlLoading.IsRunning = false;
            // LastUpdate is set only after the rows are in place, so it marks a finished refresh.
            LastUpdate = DateTime.Now;
        }

        protected override void UpdateHeader()
        {
            var startText = new FormattedString();
            var endText = new FormattedString();
            // When the range spans a new year, each picker header gets the year on a second line
            // so both ends can be told apart; within one year only day and month are shown.
            if (StartDate.Year != EndDate.Year)
            {
                startText.Spans.Add(new XamarinForms.Core.Builders.SpanBuilder(string.Format("{0:dd MMM}", StartDate))
                                                .WithBold()
                                                .SetFontSize(FontSizes.CaptionFontSize)
                                                .SetTextColor(Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark).GetSpan());
                startText.Spans.Add(new XamarinForms.Core.Builders.SpanBuilder(Environment.NewLine)
                                                .GetSpan());
                startText.Spans.Add(new XamarinForms.Core.Builders.SpanBuilder(StartDate.ToString("yyyy"))
                                                .SetFontSize(FontSizes.BodyFontSize)
                                                .SetTextColor(Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark).GetSpan());

                endText.Spans.Add(new XamarinForms.Core.Builders.SpanBuilder(string.Format("{0:dd MMM}", EndDate))
                                                .WithBold()
                                                .SetFontSize(FontSizes.CaptionFontSize)
                                                .SetTextColor(Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark).GetSpan());
                endText.Spans.Add(new XamarinForms.Core.Builders.SpanBuilder(Environment.NewLine)
                                                .GetSpan());
                endText.Spans.Add(new XamarinForms.Core.Builders.SpanBuilder(EndDate.ToString("yyyy"))
                                                .SetFontSize(FontSizes.BodyFontSize)
                                                .SetTextColor(Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark).GetSpan());
            }
            else
            {
                startText.Spans.Add(new XamarinForms.Core.Builders.SpanBuilder(string.Format("{0:dd MMM}", StartDate))
                                                .WithBold()
                                                .SetFontSize(FontSizes.CaptionFontSize)
                                                .SetTextColor(Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark).GetSpan());
                endText.Spans.Add(new XamarinForms.Core.Builders.SpanBuilder(string.Format("{0:dd MMM}", EndDate))
                                                .WithBold()
                                                .SetFontSize(FontSizes.CaptionFontSize)
                                                .SetTextColor(Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark).GetSpan());
            }

            Header = startText;
            EndPickerHeader = endText;
        }

        public SleepWakeRelationRoot()
        {
            InitializeComponent();
            // The default range covers the last 31 days including today, well within the 1 to 60
            // day limits.
            StartDate = DateTime.Today.AddDays(-30);
            EndDate = DateTime.Today;

            // This overrides the MaxInterval of 32 set in the XAML, so the toolbar enforces the
            // same 60-day limit as this control.
            toolbar.MaxInterval = MaximumDaysCount;
            toolbar.BackCommand = PrevIntervalCommand;
            toolbar.NextCommand = NextIntervalCommand;
            toolbar.AcceptStartPickerCommand = AcceptCommand;
            toolbar.AcceptEndPickerCommand = AcceptCommand;

            // The swipe recognizer named swipeRight listens for a leftward swipe and moves
            // forward, and swipeLeft listens for a rightward swipe and moves back.
            swipeRight.Command = NextIntervalCommand;
            swipeLeft.Command = PrevIntervalCommand;

            // The first load is started without awaiting, because a constructor cannot await; any
            // exception from it goes unobserved.
            var _ = UpdateControl();

            SetBinding(IsActiveProperty, new Binding("IsMonthDiagramActive"));
        }

        public FormattedString EndPickerHeader
        {
            get { return (FormattedString)GetValue(EndPickerHeaderProperty); }
            set { SetValue(EndPickerHeaderProperty, value); }
        }

        /// <summary>
        /// Builds one row per day from the per-day duration items; the row's date is the dictionary
        /// key, and row order follows the dictionary's enumeration order before the reversal below.
        /// </summary>
        private static IEnumerable<DiagramMonthDay> GetDiagramMonthData(IDictionary<DateTime, IDurationItem[]> datesWithDurations)
        {
            var diagramDays = new List<DiagramMonthDay>();
            foreach (var (starTime, durationItems) in datesWithDurations)
            {
                var nightSleeps = SleepStatsHelper.GetNightSleeps(durationItems).ToArray();
                var daySleeps = SleepStatsHelper.GetDaySleeps(durationItems).ToArray();
                var totalWakes = SleepStatsHelper.GetTotalWakes(durationItems).ToArray();

                // With the setting on, a day is shown only if it has at least one night sleep, day
                // sleep or wake; otherwise every day in the data gets a row, even an empty one.
                if (RatioDiagramSettings.RatioDiagramRemoveEmptyDays)
                {
                    if (nightSleeps.Any() || daySleeps.Any() || totalWakes.Any())
                    {
                        var monthDay = new DiagramMonthDay(starTime, nightSleeps, daySleeps, totalWakes);
                        diagramDays.Add(monthDay);
                    }
                }
                else
                {
                    var monthDay = new DiagramMonthDay(starTime, nightSleeps, daySleeps, totalWakes);
                    diagramDays.Add(monthDay);
                }
            }

            // Reversal must come before SetFirstAndLast, because the IsFirst and IsLast flags
            // drive the top and bottom padding triggers in the item template and have to match the
            // displayed order.
            diagramDays.Reverse();
            diagramDays.SetFirstAndLast();

            return diagramDays;
        }
    }
}
