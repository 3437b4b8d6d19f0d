using GallaNix.Infrastructure.Helpers;
using GallaNix.Resources;
using System;
using Xamarin.Forms;
using XamarinForms.Core.Builders;

namespace GallaNix.Areas.TimeCalc.Controls
{
    public partial class EndDateByPeriodControl : StackLayout
    {
        TimeSpan _selectedStartTime;
        DateTime _selectedStartDate;
        TimeSpan _period;
        FormattedString _resultPeriodString;
        
        /// <summary>
        /// Fields are set directly rather than through the setters so the result is calculated
        /// once, not three times; the change notifications push the defaults into the bound
        /// pickers.
        /// </summary>
        public EndDateByPeriodControl()
        {
            InitializeComponent();

            _selectedStartDate = DateTime.Today.Date;
            OnPropertyChanged(nameof(SelectedStartDate));

            _selectedStartTime = DateTime.Now.TimeOfDay;
            OnPropertyChanged(nameof(SelectedStartTime));

            _period = TimeSpan.FromHours(6);
            OnPropertyChanged(nameof(Period));

            // Without this call ResultDateString stays null until the user changes an input.
            CalculatePeriodBetweenDates();
        }

        public TimeSpan SelectedStartTime
        {
            get => _selectedStartTime;
            set
            {
                // There is no equality check, so setting the same value still raises change events
                // and recalculates.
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

        public TimeSpan Period
        {
            get => _period;
            set
            {
                _period = value;
                
                OnPropertyChanged(nameof(Period));
                OnPropertyChanged(nameof(PeriodString));
                
                CalculatePeriodBetweenDates();
            }
        }

        public FormattedString PeriodString => StringHelper.GetPrimaryFormattedTime(Period);

        public FormattedString ResultDateString
        {
            get => _resultPeriodString;
            private set
            {
                _resultPeriodString = value;

                OnPropertyChanged(nameof(ResultDateString));
            }
        }

        void CalculatePeriodBetweenDates()
        {
            FormattedString result = new FormattedString();

            // Only hours and minutes of the start time are used, so seconds are dropped and the
            // result lands on a whole minute; any Days part of the start time is ignored.
            DateTime startDateTime = new DateTime(SelectedStartDate.Year, SelectedStartDate.Month, SelectedStartDate.Day, SelectedStartTime.Hours, SelectedStartTime.Minutes, 0);
            // Day and month roll over as needed: a start of 23:30 on 31 January with a 6-hour
            // period ends at 05:30 on 1 February.
            DateTime endDateTime = startDateTime.Add(Period);

            // The day number and the clock time are bold and header-sized, and the month is
            // body-sized.
            result.Spans.Add(new SpanBuilder(endDateTime.ToString("dd")).WithBold().SetFontSize(FontSizes.HeaderFontSize).SetTextColor(Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark).GetSpan());
            
            result.Spans.Add(new SpanBuilder(" " + endDateTime.ToString("MMMM")).SetFontSize(FontSizes.BodyFontSize).SetTextColor(Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark).GetSpan());
            
            result.Spans.Add(new SpanBuilder(", ").SetTextColor(Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark).GetSpan());

            result.Spans.Add(new SpanBuilder(endDateTime.ToString("HH:mm")).WithBold().SetFontSize(FontSizes.HeaderFontSize).SetTextColor(Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark).GetSpan());

            ResultDateString = result;
        }
    }
}
