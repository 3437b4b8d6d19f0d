/*
 * Builds the chart tab's view tree in code: a date-range toolbar, an SfChart, two caption labels,
 * two horizontally scrolling rows of four median cards, and a loading overlay, all in a six-row
 * grid. The toolbar's start and end dates bind two-way to this control's StartDate and EndDate,
 * while its texts bind one way to Header and EndPickerHeader. Eight line series pair each measure
 * (total, night, day, wake) with a dashed previous-period twin, and all eight read the control's
 * ChartData. Colours come from light/dark resource pairs chosen by the app theme.
 */
using GallaNix.Infrastructure.Controls;
using GallaNix.Infrastructure.Controls.Toolbars;
using GallaNix.Resources;
using Syncfusion.SfChart.XForms;
using Xamarin.Forms;

namespace GallaNix.Areas.SleepStats.Controls.Chart
{
    /// <summary>
    /// The chart tab's layout, built in code; the other parts use the fields below.
    /// </summary>
    public partial class ChartRootControl : BaseSleepStatsControl
    {
        private ToolbarWithTwoDatePickers toolbar;
        /// <summary>
        /// swipeRight is set to a leftward swipe and swipeLeft to a rightward one, and each has a
        /// swipe threshold of 200.
        /// </summary>
        private SwipeGestureRecognizer swipeRight;
        private SwipeGestureRecognizer swipeLeft;
        private DateTimeCategoryAxis primaryAxis;
        private NumericalAxis secondaryAxis;
        private LineSeries seriesTotal;
        private LineSeries seriesTotalPrev;
        private LineSeries seriesNight;
        private LineSeries seriesNightPrev;
        private LineSeries seriesDay;
        private LineSeries seriesDayPrev;
        private LineSeries seriesWake;
        private LineSeries seriesWakePrev;
        private SettingsLabel lblHeaderCurrentPeriod;
        private SettingsLabel lblCurrentLastPeriod;
        private ChartMedianCardView ctrlTotal;
        private ChartMedianCardView ctrlNight;
        private ChartMedianCardView ctrlDay;
        private ChartMedianCardView ctrlWake;
        private ChartMedianCardView ctrlTotalLast;
        private ChartMedianCardView ctrlNightLast;
        private ChartMedianCardView ctrlDayLast;
        private ChartMedianCardView ctrlWakeLast;
        private LoadingControl ctrlLoading;

        #region Layout

        /// <summary>
        /// Row 1 is the only star row, so the chart gets whatever height the toolbar, labels and
        /// card rows leave. The loading control is added last into that same row, so it is drawn on
        /// top of the chart. Axis lines get width 0 on platforms other than iOS and Android.
        /// </summary>
        private void InitializeComponent()
        {
            var grid = new Grid { RowSpacing = 0 };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            toolbar = new ToolbarWithTwoDatePickers();
            toolbar.SetBinding(ToolbarWithTwoDatePickers.SelectedStartDateProperty, new Binding("StartDate", BindingMode.TwoWay, source: this));
            toolbar.SetBinding(ToolbarWithTwoDatePickers.SelectedEndDateProperty, new Binding("EndDate", BindingMode.TwoWay, source: this));
            toolbar.SetBinding(ToolbarWithTwoDatePickers.SelectedStartTextProperty, new Binding("Header", source: this));
            toolbar.SetBinding(ToolbarWithTwoDatePickers.SelectedEndTextProperty, new Binding("EndPickerHeader", source: this));
            grid.Children.Add(toolbar);

            var chart = new SfChart
            {
                Margin = new Thickness(0, 4, 8, -16),
                BackgroundColor = Color.Transparent
            };
            Grid.SetRow(chart, 1);

            var axisLineStyle = new ChartLineStyle
            {
                StrokeWidth = Device.RuntimePlatform == Device.iOS ? 0.5 : Device.RuntimePlatform == Device.Android ? 1 : 0
            };
            SetThemeResource(axisLineStyle, ChartLineStyle.StrokeColorProperty, "SeparatorColorLight", "SeparatorColorDark");

            primaryAxis = new DateTimeCategoryAxis
            {
                IntervalType = DateTimeIntervalType.Days,
                ShowMajorGridLines = false,
                AxisLineStyle = axisLineStyle,
                LabelStyle = new ChartAxisLabelStyle { LabelFormat = "dd.MM" }
            };
            chart.PrimaryAxis = primaryAxis;

            secondaryAxis = new NumericalAxis
            {
                Minimum = 0,
                Interval = 60
            };
            secondaryAxis.LabelCreated += ChartAxis_OnLabelCreated;
            chart.SecondaryAxis = secondaryAxis;

            seriesTotal = CreateSeries("TotalSleepMinutes", "ChartTotalSleepLight", "ChartTotalSleepDark", false);
            seriesTotalPrev = CreateSeries("TotalSleepMinutesPrev", "ChartTotalSleepLight", "ChartTotalSleepDark", true);
            seriesNight = CreateSeries("NightSleepMinutes", "NightBorderLight", "NightBorderDark", false);
            seriesNightPrev = CreateSeries("NightSleepMinutesPrev", "NightBorderLight", "NightBorderDark", true);
            seriesDay = CreateSeries("DaySleepMinutes", "DayBorderLight", "DayBorderDark", false);
            seriesDayPrev = CreateSeries("DaySleepMinutesPrev", "DayBorderLight", "DayBorderDark", true);
            seriesWake = CreateSeries("WakeMinutes", "ChartWakeLight", "ChartWakeDark", false);
            seriesWakePrev = CreateSeries("WakeMinutesPrev", "ChartWakeLight", "ChartWakeDark", true);

            chart.Series.Add(seriesTotal);
            chart.Series.Add(seriesTotalPrev);
            chart.Series.Add(seriesNight);
            chart.Series.Add(seriesNightPrev);
            chart.Series.Add(seriesDay);
            chart.Series.Add(seriesDayPrev);
            chart.Series.Add(seriesWake);
            chart.Series.Add(seriesWakePrev);

            swipeRight = new SwipeGestureRecognizer { Direction = SwipeDirection.Left, Threshold = 200 };
            chart.GestureRecognizers.Add(swipeRight);
            swipeLeft = new SwipeGestureRecognizer { Direction = SwipeDirection.Right, Threshold = 200 };
            chart.GestureRecognizers.Add(swipeLeft);

            grid.Children.Add(chart);

            lblHeaderCurrentPeriod = new SettingsLabel();
            Grid.SetRow(lblHeaderCurrentPeriod, 2);
            grid.Children.Add(lblHeaderCurrentPeriod);

            ctrlTotal = new ChartMedianCardView { Title = LocalizedResources.TotalSleepDuration, Margin = new Thickness(16, 0, 0, 0), WidthRequest = 105 };
            ctrlNight = new ChartMedianCardView { Title = LocalizedResources.NightSleep, WidthRequest = 105 };
            ctrlDay = new ChartMedianCardView { Title = LocalizedResources.DaySleep, WidthRequest = 105 };
            ctrlWake = new ChartMedianCardView { Title = LocalizedResources.Wake, Margin = new Thickness(0, 0, 16, 0), WidthRequest = 105 };

            var currentScroll = CreateCardsScroll(ctrlTotal, ctrlNight, ctrlDay, ctrlWake);
            Grid.SetRow(currentScroll, 3);
            grid.Children.Add(currentScroll);

            lblCurrentLastPeriod = new SettingsLabel();
            Grid.SetRow(lblCurrentLastPeriod, 4);
            grid.Children.Add(lblCurrentLastPeriod);

            ctrlTotalLast = new ChartMedianCardView { Title = LocalizedResources.TotalSleepDuration, WidthRequest = 105, Margin = new Thickness(16, 0, 0, 0) };
            ctrlNightLast = new ChartMedianCardView { Title = LocalizedResources.NightSleep, WidthRequest = 105 };
            ctrlDayLast = new ChartMedianCardView { Title = LocalizedResources.DaySleep, WidthRequest = 105 };
            ctrlWakeLast = new ChartMedianCardView { Title = LocalizedResources.Wake, WidthRequest = 105, Margin = new Thickness(0, 0, 16, 0) };

            var lastScroll = CreateCardsScroll(ctrlTotalLast, ctrlNightLast, ctrlDayLast, ctrlWakeLast);
            lastScroll.Margin = new Thickness(0, 0, 0, 8);
            Grid.SetRow(lastScroll, 5);
            grid.Children.Add(lastScroll);

            ctrlLoading = new LoadingControl();
            Grid.SetRow(ctrlLoading, 1);
            grid.Children.Add(ctrlLoading);

            Content = grid;
        }

        /// <summary>
        /// Previous-period series are thin and dashed with no markers; current-period series are
        /// thick and carry duration labels. Every series binds to the same ChartData, so the item
        /// type must expose Date and the given Y property.
        /// </summary>
        private LineSeries CreateSeries(string yBindingPath, string lightColorKey, string darkColorKey, bool isPrevious)
        {
            var series = new LineSeries
            {
                XBindingPath = "Date",
                YBindingPath = yBindingPath,
                StrokeWidth = isPrevious ? 1 : 3
            };
            SetThemeResource(series, ChartSeries.ColorProperty, lightColorKey, darkColorKey);
            series.SetBinding(ChartSeries.ItemsSourceProperty, new Binding("ChartData", source: this));

            if (isPrevious)
            {
                // Six units drawn, then six units blank, repeated along the line.
                series.StrokeDashArray = new double[] { 6, 6 };
            }
            else
            {
                series.DataMarkerLabelCreated += SeriesTotal_OnDataMarkerLabelCreated;
                series.DataMarker = new ChartDataMarker { LabelContent = LabelContent.YValue };
            }

            return series;
        }

        /// <summary>
        /// Cards keep the order given, 8 apart. With four 105-wide cards plus the 16-unit outer
        /// margins set on the first and last, a row is 4×105 + 3×8 + 32 = 476 wide and scrolls on
        /// narrower screens.
        /// </summary>
        private static ScrollView CreateCardsScroll(params View[] cards)
        {
            var stack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 8
            };

            foreach (var card in cards)
            {
                stack.Children.Add(card);
            }

            return new ScrollView
            {
                Orientation = ScrollOrientation.Horizontal,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                Content = stack
            };
        }

        /// <summary>
        /// Both keys are read from the application resources at creation time, and a missing key
        /// throws. The light or dark value is then chosen by the active app theme.
        /// </summary>
        private static void SetThemeResource(BindableObject target, BindableProperty property, string lightKey, string darkKey)
        {
            var resources = Application.Current.Resources;
            target.SetOnAppTheme(property, resources[lightKey], resources[darkKey]);
        }

        #endregion
    }
}
