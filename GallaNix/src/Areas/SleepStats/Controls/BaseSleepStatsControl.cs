using GallaNix.Areas.SleepList.Models;
using GallaNix.Areas.SleepStats.Controls.Chart;
using GallaNix.Areas.SleepStats.Controls.Table;
using GallaNix.Areas.SleepStats.Infrastructure;
using GallaNix.Areas.SleepStats.Models.Diagram;
using GallaNix.DAL.Repositories;
using GallaNix.Infrastructure.Controls;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Infrastructure.Services;
using GallaNix.Infrastructure.Settings;
using GallaNix.Models;
using GallaNix.Resources;
using NodaTime;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Core.Infrastructure.Container;
using Xamarin.Essentials;
using Xamarin.Forms;
using XamarinForms.Core.Builders;
using XamarinForms.Core.Helpers;

namespace GallaNix.Areas.SleepStats.Controls
{
    /// <summary>
    /// Base for the sleep statistics views. Holds the StartDate–EndDate window, steps it in clamped
    /// day counts, builds the two-line period header and reloads data when the view becomes active
    /// or a timer tick finds the data stale.
    /// </summary>
    public abstract class BaseSleepStatsControl : ContentView
    {
        #region BackingFields

        /// <summary>
        /// Shared guard so paging, accepting, timer refreshes and ResetLastUpdate never run
        /// UpdateControl at the same time. It is a plain field with no locking, so it is only
        /// meaningful on the main thread.
        /// </summary>
        protected bool IsInProgress;
        protected readonly ICacheService CacheService;
        protected readonly ISleepFacade SleepFacade;

        private readonly IShortReviewSettingsRepository _shortReviewSettingsRepository;

        #endregion

        protected abstract Task UpdateControl();
        public virtual void OnAppearing()
        {
        }
        
        public void ResetLastUpdate()
        {
            // Clearing LastUpdate makes the next timer tick treat the data as stale, even if this
            // call returns early because an update is already running.
            LastUpdate = DateTime.MinValue;

            if (IsInProgress)
            {
                return;
            }

            IsInProgress = true;

            // The flag is cleared only after UpdateControl finishes, and on the main thread to
            // match the other guards. ContinueWith still runs if the task faults, so a failed
            // update does not leave the control locked.
            UpdateControl().ContinueWith(_ =>  MainThread.InvokeOnMainThreadAsync(() => IsInProgress = false));
        }

        #region Backing fields

        protected DateTime LastUpdate = DateTime.MinValue;

        #endregion

        protected BaseSleepStatsControl()
        {
            SleepFacade = FastContainer.Resolve<ISleepFacade>();
            CacheService = FastContainer.Resolve<ICacheService>();

            _shortReviewSettingsRepository = FastContainer.Resolve<IShortReviewSettingsRepository>();

            var lifeCycleEffect = new Xamarin.CommunityToolkit.Effects.LifecycleEffect();

            lifeCycleEffect.Loaded += OnLoaded;
            lifeCycleEffect.Unloaded += OnUnloaded;

            Effects.Add(lifeCycleEffect);

            // Builds the header from the default dates so it is never empty before the first date
            // change.
            UpdateHeader();
        }

        #region Properties

        #region Commands

        protected ICommand PrevIntervalCommand => new AsyncCommand(OnPrevInterval);

        protected ICommand AcceptCommand => new AsyncCommand(OnAcceptDate);

        protected ICommand NextIntervalCommand => new AsyncCommand(OnNextInterval);

        public ICommand TapHeaderCommand => new AsyncCommand<DiagramDateHeaderControl>(OnTapHeader);

        #endregion

        #region public properties
        
        public FormattedString Header
        {
            get { return (FormattedString)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public static readonly BindableProperty HeaderProperty =
            BindableProperty.Create("Header", typeof(FormattedString), typeof(BaseSleepStatsControl),
                new FormattedString());

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        public static readonly BindableProperty IsActiveProperty =
            BindableProperty.Create("IsActive", typeof(bool), typeof(BaseSleepStatsControl),
                defaultValue: false, propertyChanged: OnIsActiveChanged);

        private static async void OnIsActiveChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = ((BaseSleepStatsControl)bindable);
            if ((bool)newValue)
            {
                await control.UpdateControl();
            }
        }

        public DateTime StartDate
        {
            get { return (DateTime)GetValue(StartDateProperty); }
            set { SetValue(StartDateProperty, value); }
        }

        public static readonly BindableProperty StartDateProperty =
            BindableProperty.Create("StartDate", typeof(DateTime), typeof(BaseSleepStatsControl),
                DateTime.Today.AddDays(-14), BindingMode.TwoWay, propertyChanged: OnStartDateChanged);

        /// <summary>
        /// Every start change rebuilds the header and stores the day span for this kind of view.
        /// Views other than the two listed only get the header update.
        /// </summary>
        private static void OnStartDateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = ((BaseSleepStatsControl)bindable);
            control.UpdateHeader();

            switch (control)
            {
                case ChartRootControl _:
                    // During paging this runs after EndDate changes but before StartDate does, so
                    // it briefly stores the span of the mixed old and new pair. The value settles
                    // once StartDate is set.
                    ChartSettings.LastSelectedPeriodForChart = control.GetDaysCountBetweenStartAndEnd();
                    break;
                case WeekReviewRootControl _:
                    SleepTableStatsSettings.LastSelectedPeriodForShortReview = control.GetDaysCountBetweenStartAndEnd();
                    break;
            }
        }

        public DateTime EndDate
        {
            get { return (DateTime)GetValue(EndDateProperty); }
            set { SetValue(EndDateProperty, value); }
        }

        public static readonly BindableProperty EndDateProperty =
            BindableProperty.Create("EndDate", typeof(DateTime), typeof(BaseSleepStatsControl),
                DateTime.Today, BindingMode.TwoWay, propertyChanged: OnEndDateChanged);

        private static void OnEndDateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = ((BaseSleepStatsControl)bindable);
            control.UpdateHeader();

            switch (control)
            {
                case ChartRootControl _:
                    ChartSettings.LastSelectedPeriodForChart = control.GetDaysCountBetweenStartAndEnd();
                    break;
                case WeekReviewRootControl _:
                    SleepTableStatsSettings.LastSelectedPeriodForShortReview = control.GetDaysCountBetweenStartAndEnd();
                    break;
            }
        }

        /// <summary>
        /// A timer tick reloads only when the last update is older than this many minutes.
        /// </summary>
        protected virtual int FreeForUpdatesMinutes => 10;

        /// <summary>
        /// GetLimitedDaysCount clamps the current span to MinimumDaysCount..MaximumDaysCount. With
        /// both set to 6, every step is 6 days unless a subclass overrides them.
        /// </summary>
        protected virtual int MinimumDaysCount => 6;

        protected virtual int MaximumDaysCount => 6;

        #endregion

        #endregion

        protected async Task OnPrevInterval()
        {
            if (IsInProgress)
            {
                return;
            }

            IsInProgress = true;

            var daysCount = GetLimitedDaysCount();

            // EndDate moves first and StartDate is then derived from it, so the window length
            // always equals the clamped count. For example, with End 20th and a count of 6, the
            // new End is the 14th and the new Start is the 8th.
            EndDate = EndDate.AddDays(-daysCount);
            StartDate = EndDate.AddDays(-daysCount);

            await UpdateControl();

            IsInProgress = false;
        }

        protected async Task OnNextInterval()
        {
            if (IsInProgress)
            {
                return;
            }

            // Forward paging is blocked once the window already ends today.
            if (EndDate == DateTime.Today)
            {
                return;
            }

            IsInProgress = true;

            var daysCount = GetLimitedDaysCount();

            EndDate = EndDate.AddDays(daysCount);
            StartDate = EndDate.AddDays(-daysCount);

            // Overshooting today pins End to today and keeps the same length. With End the 28th,
            // today the 30th and a count of 6, End becomes the 30th and Start the 24th.
            if (EndDate > DateTime.Today)
            {
                EndDate = DateTime.Today;
                StartDate = EndDate.AddDays(-daysCount);
            }

            await UpdateControl();

            IsInProgress = false;
        }

        private async Task OnAcceptDate()
        {
            if (IsInProgress)
            {
                return;
            }

            IsInProgress = true;

            // Keeps EndDate as chosen and only re-derives StartDate, so the window is forced back
            // into the allowed length.
            StartDate = EndDate.AddDays(-GetLimitedDaysCount());

            await UpdateControl();

            IsInProgress = false;
        }

        private async Task OnTapHeader(DiagramDateHeaderControl sender)
        {
            var message = string.Format(LocalizedResources.SleepStats_NavigateToList, sender.Date.ToString("dd MMMM"));
            var isConfirmed = await Application.Current.MainPage.DisplayAlert(
                LocalizedResources.Warning, message, LocalizedResources.Yes, LocalizedResources.No);

            if (!isConfirmed)
            {
                return;
            }

            // Announces the tapped date before switching tabs, so the list page can select it when
            // it appears.
            EventAggregator.Current.SendMessage(EventAggregatorKeys.SelectDateInDiagramKey, sender.Date);
            await Shell.Current.GoToAsync("//tab_list");
        }

        private int GetLimitedDaysCount()
        {
            var daysCount = GetDaysCountBetweenStartAndEnd();
            return Math.Min(Math.Max(daysCount, MinimumDaysCount), MaximumDaysCount);
        }

        protected async Task<IDictionary<DateTime, IDurationItem[]>> GetRawDataForPeriod(DateTime startDate)
        {
            var result = new Dictionary<DateTime, IDurationItem[]>();

            // The day-by-day repository reads run off the UI thread. EndDate is read once before
            // that background work, so a date picked meanwhile does not cut this period short. If
            // StartDate is after EndDate, the result is empty.
            var endDate = EndDate;
            await Task.Run(() =>
            {
                var day = startDate;
                var shortReviewSettings = 
                    _shortReviewSettingsRepository.GetAll().FirstOrDefault(x => x.Type == 17);

                while (day <= endDate)
                {
                    // The selected child is read again for each day, not captured once.
                    int childId = CacheService.SelectedChild.Id;
                    var sleepList = SleepFacade.GenerateSleepList(new SleepListCriteria { Date = day, ChildId = childId });

                    if (shortReviewSettings?.IsEnabled == true)
                    {
                        var sleeps = sleepList.OfType<ISleep>();
                        foreach (var sleep in sleeps)
                        {
                            var eventsRepository = FastContainer.Resolve<IEventsRepository>();
                            var events = eventsRepository.GetEventsBySleep(sleep.Id);
                            sleep.Events = events.Select(x =>
                                new EventBlockControl.PresentationEventModel(x.StartDate, x.Type, x.Comment)
                                {
                                    ParentStartDate = sleep.StartTime,
                                    ParentEndDate = sleep.EndTime ?? DateTime.Now
                                }).ToArray();
                        }
                    }

                    // Add throws on a duplicate key. Each key is a distinct day because the loop
                    // always advances by one day.
                    result.Add(day, sleepList);

                    day = day.AddDays(1);
                }
            });

            return result;
        }

        protected async Task<IDictionary<DateTime, Models.Diagram.SleepDayDiagramSegmentsCollection>> GetRawDataForDiagram(DateTime startDate, bool withEvents = false)
        {
            return DiagramHelper.GetDiagramData((await GetRawDataForPeriod(startDate)).ToDictionary(x => x.Key, x => x.Value), withEvents);
        }

        protected static DiagramSegmentType GetSegmentType(Models.Diagram.SleepDayDiagramSegment item)
        {
            return item switch
            {
                Models.Diagram.SleepDayDiagramSleep segment => segment.IsNight ? DiagramSegmentType.NightSleep : DiagramSegmentType.DaySleep,
                Models.Diagram.SleepDayDiagramWake _ => DiagramSegmentType.Wake,
                _ => DiagramSegmentType.None,
            };
        }

        protected void HideNextDateButton(View view)
        {
            // The "next" button is shown only while the window ends before today, which matches
            // the guard in OnNextInterval.
            view.IsVisible = (EndDate.Date != DateTime.Today);
        }

        protected virtual void UpdateHeader()
        {
            var formattedString = new FormattedString();
            // Within one month the second line shows the full month name. Across months it shows
            // both short month names, such as "28 - 03" over "Jan - Feb".
            if (EndDate.Month == StartDate.Month)
            {
                formattedString.Spans.Add(GetHeaderSpan(string.Format("{0:dd} - {1:dd}", StartDate, EndDate)));
                formattedString.Spans.Add(GetNewLineSpan());
                formattedString.Spans.Add(GetDateSpan(EndDate.ToString("MMMM")));
            }
            else
            {
                formattedString.Spans.Add(GetHeaderSpan(string.Format("{0:dd} - {1:dd}", StartDate, EndDate)));
                formattedString.Spans.Add(GetNewLineSpan());
                formattedString.Spans.Add(GetDateSpan(string.Format("{0:MMM} - {1:MMM}", StartDate, EndDate)));
            }

            Header = formattedString;
        }

        private static Span GetHeaderSpan(string text)
        {
            return new SpanBuilder(text)
                .WithBold()
                .SetFontSize(FontSizes.CaptionFontSize)
                .SetTextColor(Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark)
                .GetSpan();
        }

        private static Span GetNewLineSpan()
        {
            return new SpanBuilder(Environment.NewLine).GetSpan();
        }

        private static Span GetDateSpan(string text)
        {
            return new SpanBuilder(text)
                .SetFontSize(FontSizes.BodyFontSize)
                .SetTextColor(Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark)
                .GetSpan();
        }

        private int GetDaysCountBetweenStartAndEnd()
        {
            // The span is taken as an absolute value, so a reversed Start/End pair still gives a
            // positive count.
            var duration = NodaTimeHelper.GetPeriod(StartDate, EndDate, PeriodUnits.Days);
            return Math.Abs(duration.Days);
        }

        private void OnUnloaded(object sender, EventArgs e)
        {
            // Unsubscribe goes by key only, not by handler. Unloading one control may therefore
            // also remove other subscribers of the timer key.
            EventAggregator.Current.Unsubscribe(EventAggregatorKeys.TimerTickKey);
        }

        private void OnLoaded(object sender, EventArgs e)
        {
            EventAggregator.Current.Subscribe(EventAggregatorKeys.TimerTickKey, OnTimerTick);
        }

        private async void OnTimerTick()
        {
		    // Timer refreshes happen only when App.IsRewardedAdsDisabled is true.
		    if (!App.IsRewardedAdsDisabled) return;
		    if (IsInProgress)
		    {
		        return;
		    }
		
		    IsInProgress = true;
		    // Inactive views skip the reload but still take and release the guard.
		    if (IsActive)
		    {
		        if ((DateTime.Now - LastUpdate).TotalMinutes > FreeForUpdatesMinutes)
		        {
		            // This path never sets LastUpdate itself. Staleness only advances if
		            // UpdateControl updates it.
		            await UpdateControl();
		        }
		    }	
		
		    IsInProgress = false;
		}
    }
}
