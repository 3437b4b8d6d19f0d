using GallaNix.Infrastructure.Helpers;
using GallaNix.Resources;
using NodaTime;
using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using XamarinForms.Core.Builders;
namespace GallaNix.Areas.TimeCalc.Controls
{
    public partial class PeriodByDatesControl : StackLayout
    {
        #region Private properties
        private TimeSpan _selectedStartTime;
        private DateTime _selectedStartDate;
        private TimeSpan _selectedEndTime;
        private DateTime _selectedEndDate;
        private FormattedString _resultPeriodString;
        #endregion

        #region Public properties

        public TimeSpan SelectedStartTime
        {
            get => _selectedStartTime;
            set
            {
                _selectedStartTime = value;
                OnPropertyChanged(nameof(SelectedStartTime));
                OnPropertyChanged(nameof(SelectedStartTimeString));
                CalculatePeriodBetweenDates();
            }
        }
        public FormattedString SelectedStartTimeString => StringHelper.GetPrimaryFormattedTime(SelectedStartTime);

        public DateTime SelectedStartDate
        {
            get => _selectedStartDate;
            set
            {
                _selectedStartDate = value;
                OnPropertyChanged(nameof(SelectedStartDate));
                OnPropertyChanged(nameof(SelectedStartDateString));
                CalculatePeriodBetweenDates();
            }
        }
        public FormattedString SelectedStartDateString => StringHelper.GetPrimaryFormattedDate(SelectedStartDate, "dd MMMM");

        public TimeSpan SelectedEndTime
        {
            get => _selectedEndTime;
            set
            {
                _selectedEndTime = value;
                OnPropertyChanged(nameof(SelectedEndTime));
                OnPropertyChanged(nameof(SelectedEndTimeString));
                CalculatePeriodBetweenDates();
            }
        }
        public FormattedString SelectedEndTimeString => StringHelper.GetPrimaryFormattedTime(SelectedEndTime);

        public DateTime SelectedEndDate
        {
            get => _selectedEndDate;
            set
            {
                _selectedEndDate = value;
                OnPropertyChanged(nameof(SelectedEndDate));
                OnPropertyChanged(nameof(SelectedEndDateString));
                CalculatePeriodBetweenDates();
            }
        }
        public FormattedString SelectedEndDateString => StringHelper.GetPrimaryFormattedDate(SelectedEndDate, "dd MMMM");

        public FormattedString ResultIntervalString
        {
            get => _resultPeriodString;
            private set
            {
                _resultPeriodString = value;
                OnPropertyChanged(nameof(ResultIntervalString));
            }
        }

        #endregion

        #region Constructor
        public PeriodByDatesControl()
        {
            InitializeComponent();

            // Backing fields are set directly so each step does not trigger a recalculation; a
            // single calculation runs at the end.
            _selectedStartDate = DateTime.Today;
            OnPropertyChanged(nameof(SelectedStartDate));
            _selectedStartTime = DateTime.Now.TimeOfDay;
            OnPropertyChanged(nameof(SelectedStartTime));

            // The end date comes from now plus two hours, not today, so the default end falls on
            // the next day when it is started late in the evening, and the span is still 2 hours.
            _selectedEndDate = DateTime.Now.AddHours(2).Date;
            OnPropertyChanged(nameof(SelectedEndDate));
            _selectedEndTime = DateTime.Now.AddHours(2).TimeOfDay;
            OnPropertyChanged(nameof(SelectedEndTime));

            // Needed because the backing fields above bypass the setters that would otherwise
            // compute the result.
            CalculatePeriodBetweenDates();
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Rebuilds the whole result text from the four picked values and assigns it once at the
        /// end. Setting any one of the four properties runs it, so it must tolerate a temporarily
        /// inverted pair while the user moves one end.
        /// </summary>
        private void CalculatePeriodBetweenDates()
        {
            var result = new FormattedString();

            // Seconds and sub-second parts of the picked times are dropped on both ends, so the
            // span is counted in whole minutes: 09:15:59 to 09:16:00 gives 1 minute.
            var startDateTime = new DateTime(SelectedStartDate.Year, SelectedStartDate.Month, SelectedStartDate.Day, SelectedStartTime.Hours, SelectedStartTime.Minutes, 0);
            var endDateTime = new DateTime(SelectedEndDate.Year, SelectedEndDate.Month, SelectedEndDate.Day, SelectedEndTime.Hours, SelectedEndTime.Minutes, 0);

            // Equal start and end fall into this branch; no unit is above zero, so the result is
            // an empty string rather than the error text.
            if (startDateTime <= endDateTime)
            {
                // Asking only for days, hours and minutes keeps months and weeks from being split
                // off, so 40 days stays "40" days instead of a month plus some days.
                var period = NodaTimeHelper.GetPeriod(startDateTime, endDateTime, PeriodUnits.Days | PeriodUnits.Hours | PeriodUnits.Minutes);

                // Each unit is shown only when above zero, so 1 day 0 hours 5 minutes reads as day
                // and minute parts with no "0 hours".
                if (period.Days > 0)
                {
                    result.Spans.Add(new SpanBuilder(period.Days.ToString()).WithBold()
                        .SetFontSize(FontSizes.HeaderFontSize)
                        .SetTextColor(Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark)
                        .GetSpan());
                    result.Spans.Add(new SpanBuilder(" " + StringHelper.GetDaysDurationNominative(period.Days))
                        .SetFontSize(FontSizes.BodyFontSize)
                        .SetTextColor(Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark)
                        .GetSpan());
                }

                if (period.Hours > 0)
                {
                    // A separating space is added only if an earlier unit was written, so the text
                    // never starts with a space.
                    if (result.Spans.Count > 0)
                    {
                        result.Spans.Add(new SpanBuilder(" ")
                        .GetSpan());
                    }
                    result.Spans.Add(new SpanBuilder(period.Hours.ToString()).WithBold()
                    .SetFontSize(FontSizes.HeaderFontSize)
                    .SetTextColor(Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark)
                    .GetSpan());
                    result.Spans.Add(new SpanBuilder(" " + StringHelper.GetHoursDurationNominative((int)period.Hours))
                        .SetFontSize(FontSizes.BodyFontSize)
                        .SetTextColor(Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark)
                        .GetSpan());
                }

                if (period.Minutes > 0)
                {
                    if (result.Spans.Count > 0)
                    {
                        result.Spans.Add(new SpanBuilder(" ")
                        .GetSpan());
                    }
                    result.Spans.Add(new SpanBuilder(period.Minutes.ToString()).WithBold()
                    .SetFontSize(FontSizes.HeaderFontSize)
                    .SetTextColor(Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark)
                    .GetSpan());
                    result.Spans.Add(new SpanBuilder(" " + StringHelper.GetMinutesDurationNominative((int)period.Minutes))
                        .SetFontSize(FontSizes.BodyFontSize)
                        .SetTextColor(Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark)
                        .GetSpan());
                }
            }
            else
            {
                // Shown when the end is before the start. The date pickers' MinimumDate and
                // MaximumDate bounds do not cover times on the same day, so this can still be
                // reached.
                result.Spans.Add(new SpanBuilder(LocalizedResources.TimeCalc_Error_0)
                            .SetFontSize(FontSizes.CaptionFontSize)
                            .SetTextColor(Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark)
                            .GetSpan());
            }

            // A new FormattedString is assigned each time instead of mutating the old one, so the
            // property setter raises the change notice and the bound label refreshes.
            ResultIntervalString = result;
        }
        #endregion
    }
}
