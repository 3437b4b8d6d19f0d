using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using GallaNix.Areas.SleepStats.Models;
using GallaNix.Infrastructure.Controls;
using GallaNix.Infrastructure.Controls.Toolbars;
using GallaNix.Infrastructure.ServicesManager;
using GallaNix.Infrastructure.TimeUtils.Extensions;
using GallaNix.Infrastructure.Utils;
using GallaNix.Resources;
using Syncfusion.SfChart.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GallaNix.Areas.SleepStats.Controls.Chart
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChartRootControl : BaseSleepStatsControl
    {
        public ChartRootControl()
        {
            InitializeComponent();
        }

        #region Layout

        private void InitializeComponent()
        {
            ctrlRoot = this;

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
                series.StrokeDashArray = new double[] { 6, 6 };
            }
            else
            {
                series.DataMarkerLabelCreated += SeriesTotal_OnDataMarkerLabelCreated;
                series.DataMarker = new ChartDataMarker { LabelContent = LabelContent.YValue };
            }

            return series;
        }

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

        #region BindableProperties

        public static readonly BindableProperty SwipeDirectionCommandProperty = BindableProperty.Create(
            propertyName: nameof(SwipeDirectionCommand),
            returnType: typeof(Command<SwipeDirection>),
            declaringType: typeof(ChartRootControl),
            defaultValue: default(Command<SwipeDirection>),
            propertyChanged: OnSwipeDirectionCommandChanged
        );

        /// <summary>
        /// The static callback forwards to the instance so old and new commands can be swapped.
        /// </summary>
        private static void OnSwipeDirectionCommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is ChartRootControl chart)
            {
                chart.OnSwipeDirectionCommandChanged((Command<SwipeDirection>)oldValue, (Command<SwipeDirection>)newValue);
            }
        }

        /// <summary>
        /// Only the current command's CanExecuteChanged is followed, so a replaced command can no
        /// longer toggle the swipes.
        /// </summary>
        private void OnSwipeDirectionCommandChanged(Command<SwipeDirection> oldValue, Command<SwipeDirection> newValue)
        {
            if (oldValue != null)
            {
                oldValue.CanExecuteChanged -= SwipeDirectionCommand_ExecuteChanged;
            }

            if (newValue != null)
            {
                newValue.CanExecuteChanged += SwipeDirectionCommand_ExecuteChanged;
            }

            RefreshSwipeDirectionEnabled();
        }

        private void SwipeDirectionCommand_ExecuteChanged(object sender, EventArgs e)
        {
            RefreshSwipeDirectionEnabled();
        }

        public Command<SwipeDirection> SwipeDirectionCommand
        {
            get => (Command<SwipeDirection>)GetValue(SwipeDirectionCommandProperty);
            set => SetValue(SwipeDirectionCommandProperty, value);
        }

        #endregion

        #region Event handlers

        protected override void OnParentSet()
        {
            base.OnParentSet();

            // Handlers and commands are removed on detach and added again on attach, so each
            // attach holds exactly one subscription and a detached control keeps no references to
            // the bound command.
            if (Parent == null)
            {
                toolbar.StartDateChanged -= Toolbar_OnStartDateChanged;
                toolbar.EndDateChanged -= Toolbar_OnEndDateChanged;
                swipeRight.Command = null;
                swipeLeft.Command = null;
                swipeRight.Swiped -= SwipeRight_OnTapped;
                swipeLeft.Swiped -= SwipeLeft_OnTapped;
            }
            else
            {
                toolbar.StartDateChanged += Toolbar_OnStartDateChanged;
                toolbar.EndDateChanged += Toolbar_OnEndDateChanged;
                // The gesture commands wrap the bound SwipeDirectionCommand, so their CanExecute
                // follows it and a null bound command does nothing.
                swipeRight.Command = new Command<SwipeDirection>(parameter =>
                {
                    if (SwipeDirectionCommand?.CanExecute(parameter) == true)
                    {
                        SwipeDirectionCommand.Execute(parameter);
                    }
                });
                swipeLeft.Command = new Command<SwipeDirection>(parameter =>
                {
                    if (SwipeDirectionCommand?.CanExecute(parameter) == true)
                    {
                        SwipeDirectionCommand.Execute(parameter);
                    }
                });
                swipeRight.Swiped += SwipeRight_OnTapped;
                swipeLeft.Swiped += SwipeLeft_OnTapped;
            }
        }

        protected override void OnChartDataChanged(View ctrlRoot, Models.Chart chartData)
        {
            base.OnChartDataChanged(ctrlRoot, chartData);

            // The base reports chart data changes together with a root view, and only a change
            // aimed at this control resets the series.
            if (ReferenceEquals(ctrlRoot, this))
            {
                ResetChartData();
            }
        }

        private void ChartAxis_OnLabelCreated(object sender, ChartAxisLabelEventArgs e)
        {
            // Y values are minutes and the axis interval is 60, so each label shows whole hours; a
            // position of 150 prints "02:00".
            e.LabelContent = $"{((int)e.Position / 60):00}:00";
        }

        private void SeriesTotal_OnDataMarkerLabelCreated(object sender, ChartDataMarkerLabelCreatedEventArgs e)
        {
            // The marker value is a minute count. 1500 gives Days 1 and Hours 1, so the label
            // reads "25 h"; 90 gives "1 h 30 m"; 45 gives " 45 m" with a leading space; a null
            // value is treated as 0 and shows "0 h".
            TimeSpan ts = TimeSpan.FromMinutes((int) (e.LabelContent ?? 0));
            string hrs = ts.Days * 24 + ts.Hours + " h";
            string min = " " + ts.Minutes.ToString(@"00") + " m";

            e.LabelContent = ts.Minutes == 0 ? hrs : (ts.Days * 24 + ts.Hours) == 0 ? min : hrs + min;
        }

        private async void SwipeLeft_OnTapped(object sender, EventArgs e)
        {
            await OnSwipeTapped(swipeLeft);
        }

        private async void SwipeRight_OnTapped(object sender, EventArgs e)
        {
            await OnSwipeTapped(swipeRight);
        }

        /// <summary>
        /// The call does nothing when the swipe has no command or the command refuses that
        /// direction.
        /// </summary>
        async Task OnSwipeTapped(SwipeGestureRecognizer swipe)
        {
            if (swipe?.Command?.CanExecute(swipe.Direction) == true)
            {
                swipe.Command.Execute(swipe.Direction);
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Command&lt;T&gt; derives from Command, so the casts succeed for the commands set on
        /// attach; before attach or after detach the commands are null and nothing is refreshed.
        /// </summary>
        void RefreshSwipeDirectionEnabled()
        {
            (swipeLeft?.Command as Command)?.ChangeCanExecute();
            (swipeRight?.Command as Command)?.ChangeCanExecute();
        }

        #endregion
    }
}
