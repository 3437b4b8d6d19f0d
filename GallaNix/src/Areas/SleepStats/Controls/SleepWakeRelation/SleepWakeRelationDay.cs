using System;
using GallaNix.Areas.SleepStats.Models.DiagramMonth;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Resources;
using Xamarin.Forms;

namespace GallaNix.Areas.SleepStats.Controls.SleepWakeRelation
{
    /// <summary>
    /// One row of the sleep/wake ratio diagram: the date, a bar split by night sleep, day sleep and
    /// wake durations, and the total sleep. The columns match the header of SleepWakeRelationRoot.
    /// </summary>
    public sealed class SleepWakeRelationDay : Grid
    {
        public static readonly BindableProperty DataProperty =
            BindableProperty.Create(nameof(Data), typeof(DiagramMonthDay), typeof(SleepWakeRelationDay), propertyChanged: OnDataChanged);

        private readonly Label _date = new Label { VerticalOptions = LayoutOptions.Center };
        private readonly Grid _bar = new Grid { ColumnSpacing = 0, HeightRequest = 16, VerticalOptions = LayoutOptions.Center };
        private readonly Label _sum = new Label { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.End };

        public SleepWakeRelationDay()
        {
            ColumnSpacing = 8;
            // The date and sum columns are fixed at 45 wide, and the bar takes all the width left
            // between them, with 8 between columns.
            ColumnDefinitions.Add(new ColumnDefinition { Width = 45 });
            ColumnDefinitions.Add(new ColumnDefinition());
            ColumnDefinitions.Add(new ColumnDefinition { Width = 45 });

            foreach (var label in new[] { _date, _sum })
            {
                label.FontSize = FontSizes.SubBodyFontSize;
                label.SetAppThemeColor(Label.TextColorProperty, Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark);
            }

            // The three parts are created once, in columns 0 to 2. OnDataChanged only replaces the
            // column definitions, so this night, day, wake order must match the order of durations
            // there.
            _bar.Children.Add(CreatePart(0, ColorsNew.NightBorderLight, ColorsNew.NightBorderDark));
            _bar.Children.Add(CreatePart(1, ColorsNew.DayBorderLight, ColorsNew.DayBorderDark));
            _bar.Children.Add(CreatePart(2, ColorsNew.ChartWakeLight, ColorsNew.ChartWakeDark));

            SetColumn(_bar, 1);
            SetColumn(_sum, 2);
            Children.Add(_date);
            Children.Add(_bar);
            Children.Add(_sum);
        }

        public DiagramMonthDay Data
        {
            get => (DiagramMonthDay)GetValue(DataProperty);
            set => SetValue(DataProperty, value);
        }

        private static BoxView CreatePart(int column, Color light, Color dark)
        {
            var part = new BoxView();
            part.SetAppThemeColor(BoxView.ColorProperty, light, dark);
            SetColumn(part, column);
            return part;
        }

        /// <summary>
        /// Each part's width is proportional to its duration; a day without data shows no bar.
        /// </summary>
        private static void OnDataChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (SleepWakeRelationDay)bindable;
            var data = (DiagramMonthDay)newValue;

            // Clearing first means a new or null value never keeps the widths of the previous day.
            control._bar.ColumnDefinitions.Clear();
            if (data == null)
            {
                control._date.Text = null;
                control._sum.Text = null;
                return;
            }

            // For example, the 5th of March shows as "05.03".
            control._date.Text = data.Date.ToString("dd.MM");
            // The total counts sleep only; wake time appears in the bar but is not added here.
            control._sum.Text = StringHelper.GetHoursAndMinutesNominativeShortString(data.NightSleepDuration + data.DaySleepDuration);

            foreach (var duration in new[] { data.NightSleepDuration, data.DaySleepDuration, data.WakeDuration })
            {
                // Star widths split the bar in proportion. For example, 8 h night, 2 h day and 14
                // h wake give 480*, 120* and 840*, which is about 33%, 8% and 58%. A negative
                // duration is clamped to zero because GridLength rejects negative values.
                control._bar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(Math.Max(duration.TotalMinutes, 0), GridUnitType.Star) });
            }
        }
    }
}
