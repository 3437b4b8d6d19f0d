using GallaNix.Infrastructure.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Core.Extensions;
using Xamarin.Core.Helpers;
using Xamarin.Forms;
using XamarinForms.Core.Builders;

using LocalizedResources = GallaNix.Resources.LocalizedResources;

namespace GallaNix.Areas.TimeCalc.Controls
{
    public partial class TimeCalcControl : Grid
    {
        ObservableCollection<TimeCalcItem> _timeItems;
        FormattedString _resultPeriodString;

        public TimeCalcControl()
        {
            // The rows are created before InitializeComponent so the ItemsSource binding to
            // TimeItems finds a filled collection the first time it is read.
            TimeItems = new ObservableCollection<TimeCalcItem>
            {
                new TimeCalcItem { Time = TimeSpan.FromHours(6), TapCommand = RemoveTimeItemCommand },
                new TimeCalcItem { Time = TimeSpan.FromHours(2), TapCommand = RemoveTimeItemCommand },
            };
            
            InitializeComponent();

            TimeItems.SetFirstAndLast();
            CalculatePeriodBetweenDates();
            foreach (var item in TimeItems)
            {
                item.PropertyChanged += OnTimeCalcPropertyChanged;
            }
        }

        /// <summary>
        /// Each read of these properties returns a new Command instance; rows keep whichever
        /// RemoveTimeItemCommand instance they were given when they were created.
        /// </summary>
        public ICommand AddTimeItemCommand => new Command(OnAddTimeItem);
        public ICommand RemoveTimeItemCommand => new Command<TimeCalcItem>(OnRemoveTimeItem);

        void OnAddTimeItem()
        {
            // A new row starts with a null Time, so adding is blocked while any row is still
            // empty; at most one unfilled row can exist.
            if (TimeItems.Any(x => x.Time == null))
                return;

            // All handlers are detached and then reattached, which keeps every row subscribed
            // exactly once, including the new one, without tracking which rows already had a
            // handler.
            foreach (var item in TimeItems)
            {
                item.PropertyChanged -= OnTimeCalcPropertyChanged;
            }

            TimeItems.Add(new TimeCalcItem { TapCommand = RemoveTimeItemCommand });
            TimeItems.SetFirstAndLast();

            foreach (var item in TimeItems)
            {
                item.PropertyChanged += OnTimeCalcPropertyChanged;
            }

            CalculatePeriodBetweenDates();
        }

        void OnRemoveTimeItem(TimeCalcItem item)
        {
            if (item == null)
                return;
            // At least one row is always kept; tapping delete on the last row does nothing.
            if (TimeItems.Count == 1)
                return;

            foreach (var i in TimeItems)
            {
                i.PropertyChanged -= OnTimeCalcPropertyChanged;
            }

            var temp = TimeItems.ToList();
            temp.Remove(item);
            // Removal builds a new collection rather than calling Remove, so the TimeItems setter
            // raises PropertyChanged and the bound StackLayout rebuilds its rows from the new
            // list.
            TimeItems = new ObservableCollection<TimeCalcItem>(temp);
            TimeItems.SetFirstAndLast();

            foreach (var ti in TimeItems)
            {
                ti.PropertyChanged += OnTimeCalcPropertyChanged;
            }

            CalculatePeriodBetweenDates();
        }

        public ObservableCollection<TimeCalcItem> TimeItems
        {
            get => _timeItems;
            set
            {
                _timeItems = value;
                OnPropertyChanged(nameof(TimeItems));
            }
        }

        public FormattedString ResultString
        {
            get => _resultPeriodString;
            private set
            {
                _resultPeriodString = value;
                OnPropertyChanged(nameof(ResultString));
            }
        }

        void CalculatePeriodBetweenDates()
        {
            var resultPeriodString = new FormattedString();

            var totalPeriod = TimeSpan.Zero;

            // With exactly one filled row its sign is ignored and it always counts as positive, so
            // a lone row switched to minus still shows its own time instead of the error text.
            if (TimeItems.Count(x => x.Time != null) == 1)
            {
                var thisTimespan = TimeItems.First(x => x.Time != null).Time;
                if (thisTimespan != null)
                    totalPeriod += (TimeSpan)thisTimespan;
            }
            else
            {
                foreach (var item in TimeItems)
                {
                    if (item.Time == null)
                        continue;

                    if (item.IsAddition)
                    {
                        totalPeriod += (TimeSpan)item.Time;
                    }
                    else
                    {
                        totalPeriod -= (TimeSpan)item.Time;
                    }
                }
            }


            if (totalPeriod.IsGreatThanZero())
            {
                // TotalHours is truncated toward zero, so days are folded into hours: 1 day 2 h 30
                // min gives 26 and then 30 below.
                var periodHour = (int)totalPeriod.TotalHours;

                if (periodHour > 0)
                {
                    resultPeriodString.Spans.Add(new SpanBuilder($"{periodHour}")
                        .WithBold()
                        .SetFontSize(GallaNix.Resources.FontSizes.HeaderFontSize)
                        .SetTextColor(GallaNix.Resources.Colors.PrimaryTextColorLight,
                            GallaNix.Resources.Colors.PrimaryTextColorDark)
                        .GetSpan());
                    resultPeriodString.Spans.Add(new SpanBuilder($" {StringHelper.GetHoursDurationNominative(periodHour)}")
                        .SetFontSize(GallaNix.Resources.FontSizes.BodyFontSize)
                        .SetTextColor(GallaNix.Resources.Colors.PrimaryTextColorLight,
                            GallaNix.Resources.Colors.PrimaryTextColorDark)
                        .GetSpan());
                }

                // Minutes is only the minute part, 0 to 59, and any seconds are dropped; a
                // positive total under one minute therefore adds no spans and shows an empty
                // result.
                if (totalPeriod.Minutes > 0)
                {
                    // The separating space is only needed when an hours part was written first.
                    if (resultPeriodString.Spans.Count > 0)
                    {
                        resultPeriodString.Spans.Add(new SpanBuilder($" ")
                            .GetSpan());
                    }

                    resultPeriodString.Spans.Add(new SpanBuilder($"{totalPeriod.Minutes}")
                        .WithBold()
                        .SetFontSize(GallaNix.Resources.FontSizes.HeaderFontSize)
                        .SetTextColor(GallaNix.Resources.Colors.PrimaryTextColorLight,
                            GallaNix.Resources.Colors.PrimaryTextColorDark)
                        .GetSpan());
                    resultPeriodString.Spans.Add(new SpanBuilder($" {StringHelper.GetMinutesDurationNominative(totalPeriod.Minutes)}")
                        .SetFontSize(GallaNix.Resources.FontSizes.BodyFontSize)
                        .SetTextColor(GallaNix.Resources.Colors.PrimaryTextColorLight,
                            GallaNix.Resources.Colors.PrimaryTextColorDark)
                        .GetSpan());
                }
            }
            else
            {
                // Only an exact zero shows "0"; any negative total shows the error text instead.
                if (totalPeriod == TimeSpan.Zero)
                {
                    resultPeriodString.Spans.Add(new SpanBuilder($"0")
                        .WithBold()
                        .SetFontSize(GallaNix.Resources.FontSizes.HeaderFontSize)
                        .SetTextColor(GallaNix.Resources.Colors.PrimaryTextColorLight,
                            GallaNix.Resources.Colors.PrimaryTextColorDark)
                        .GetSpan());
                }
                else
                {
                    resultPeriodString.Spans.Add(new SpanBuilder(LocalizedResources.TimeCalc_Error_1)
                        .SetFontSize(GallaNix.Resources.FontSizes.CaptionFontSize)
                        .SetTextColor(GallaNix.Resources.Colors.PrimaryTextColorLight,
                            GallaNix.Resources.Colors.PrimaryTextColorDark)
                        .GetSpan());
                }
            }

            ResultString = resultPeriodString;
        }

        /// <summary>
        /// Only changes to Time or IsAddition affect the total, so other property changes on a row
        /// do not trigger a recalculation.
        /// </summary>
        void OnTimeCalcPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(TimeCalcItem.Time) || e.PropertyName == nameof(TimeCalcItem.IsAddition))
            {
                CalculatePeriodBetweenDates();
            }
        }
    }
}
