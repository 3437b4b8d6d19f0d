using System;
using GallaNix.Areas.SleepList.Controls;
using GallaNix.Areas.SleepStats.Models.Stats.Base;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Models;
using GallaNix.Resources;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Interfaces.Animations;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GallaNix.Areas.SleepList.Views.Dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SleepListStatsInfoDialog : PopupPage
	{
	    private readonly ISleepStatistic _today;
        private readonly DateTime _currentDate;

	    public SleepListStatsInfoDialog(ISleepStatistic today, ISleepStatistic yesterday, ISleepStatistic tomorrow,
	        DateTime currentDate)
        {
            InitializeComponent();

            // Must run after InitializeComponent, since grdRoot and bxBackground are created
            // there.
            DialogHelper.SetContentBottomSheetAppearance(grdRoot, bxBackground);
            ctrlTitle.InitRootControl(grdRoot);

            _currentDate = currentDate;
            _today = today;
            ctrlTitle.Title = today.Text;
            // Only statistics with a norm have bounds and a message; the bounds line is shown
            // whenever a message exists, and both are hidden otherwise.
            if (today is ISleepStatisticWithNorm todayWithNorm)
            {
                lblBounds.Text = todayWithNorm.Bounds;
                if (!string.IsNullOrEmpty(todayWithNorm.DialogMessage))
                {
                    grdLine.IsVisible = true;
                    lblMessage.Text = todayWithNorm.DialogMessage;
                    lblMessage.IsVisible = true;
                }
                else
                {
                    lblMessage.IsVisible = false;
                    grdLine.IsVisible = false;
                }
            }
            else
            {
                lblMessage.IsVisible = false;
                grdLine.IsVisible = false;
            }

            CreateBottomGrid(yesterday, tomorrow);

            // Slides in from and out to the bottom to match the bottom-sheet layout.
            Animation = new MoveAnimation { PositionIn = MoveAnimationOptions.Bottom, PositionOut = MoveAnimationOptions.Bottom };
        }

        /// <summary>
        /// Builds one column per day that has data, in date order, so today sits in column 1 with
        /// three cells and column 0 or 1 with two. With no neighbours the single cell is added
        /// without column definitions and fills the grid.
        /// </summary>
        private void CreateBottomGrid(ISleepStatistic yesterday, ISleepStatistic tomorrow)
        {
            if (yesterday != null && tomorrow != null)
            {
                grdComparsion.ColumnDefinitions.Add(new ColumnDefinition());
                grdComparsion.ColumnDefinitions.Add(new ColumnDefinition());
                grdComparsion.ColumnDefinitions.Add(new ColumnDefinition());

                var yesterdayStats = new SleepListStatsInfoDialogCellControl { Data = GetComparsionControl(yesterday, StatsDayType.Yesterday) };
                Grid.SetColumn(yesterdayStats, 0);
                grdComparsion.Children.Add(yesterdayStats);

                var todayStats = new SleepListStatsInfoDialogCellControl { Data = GetComparsionControl(_today, StatsDayType.Today) };
                Grid.SetColumn(todayStats, 1);
                grdComparsion.Children.Add(todayStats);

                var tomorrowStats = new SleepListStatsInfoDialogCellControl { Data = GetComparsionControl(tomorrow, StatsDayType.Tomorrow) };
                Grid.SetColumn(tomorrowStats, 2);
                grdComparsion.Children.Add(tomorrowStats);
            }
            else if (yesterday != null)
            {
                grdComparsion.ColumnDefinitions.Add(new ColumnDefinition());
                grdComparsion.ColumnDefinitions.Add(new ColumnDefinition());

                var yesterdayStats = new SleepListStatsInfoDialogCellControl { Data = GetComparsionControl(yesterday, StatsDayType.Yesterday) };
                Grid.SetColumn(yesterdayStats, 0);
                grdComparsion.Children.Add(yesterdayStats);

                var todayStats = new SleepListStatsInfoDialogCellControl { Data = GetComparsionControl(_today, StatsDayType.Today) };
                Grid.SetColumn(todayStats, 1);
                grdComparsion.Children.Add(todayStats);
            }
            else if (tomorrow != null)
            {
                grdComparsion.ColumnDefinitions.Add(new ColumnDefinition());
                grdComparsion.ColumnDefinitions.Add(new ColumnDefinition());

                var todayStats = new SleepListStatsInfoDialogCellControl { Data = GetComparsionControl(_today, StatsDayType.Today) };
                Grid.SetColumn(todayStats, 0);
                grdComparsion.Children.Add(todayStats);

                var tomorrowStats = new SleepListStatsInfoDialogCellControl { Data = GetComparsionControl(tomorrow, StatsDayType.Tomorrow) };
                Grid.SetColumn(tomorrowStats, 1);
                grdComparsion.Children.Add(tomorrowStats);
            }
            else
            {
                var todayStats = new SleepListStatsInfoDialogCellControl { Data = GetComparsionControl(_today, StatsDayType.Today) };
                grdComparsion.Children.Add(todayStats);
            }
        }

        private SleepListStatsInfoDialogCellModel GetComparsionControl(ISleepStatistic dayStats, StatsDayType dayType)
        {
            StatisticValueBase comparsion;

            var result = new SleepListStatsInfoDialogCellModel { Value = dayStats.Value };
            var dateText = string.Empty;

            switch (dayType)
            {
                case StatsDayType.Today:
                {
                    result.Date = _currentDate;
                    // Comparison with DateTime.Today holds only when _currentDate has no time
                    // part; a value with hours set falls back to the date format.
                    dateText = _currentDate == DateTime.Today ? LocalizedResources.Common_Today : _currentDate.ToString("dd MMMM");

                    break;
                }

                case StatsDayType.Yesterday:
                {
                    result.Date = _currentDate.AddDays(-1);
                    // The "Yesterday" label is used only when the dialog shows the real current
                    // day; for any other date the day before is printed as "dd MMMM".
                    dateText = _currentDate == DateTime.Today ? LocalizedResources.Common_Yesterday : _currentDate.AddDays(-1).ToString("dd MMMM");

                    break;
                }

                default:
                {
                    result.Date = _currentDate.AddDays(1);
                    // Tomorrow never gets a relative label, since the day after the real current
                    // day is not shown with data; it is always printed as a date.
                    dateText = _currentDate.AddDays(1).ToString("dd MMMM");

                    break;
                }
            }

            result.DateString = dateText;

            // Today's own cell carries no comparison, so Comparsion stays unset there.
            if (dayType != StatsDayType.Today)
            {
                switch (_today)
                {
                    case SleepStatisticBase<TimeSpan> todayWithTimeSpan:
                    {
                        // The cast assumes the neighbouring day holds the same statistic type as
                        // today; a different type throws InvalidCastException. The difference is
                        // today minus the other day, so a positive value means today is higher.
                        comparsion = new StatisticTimeSpanValue(todayWithTimeSpan.InnerValue - ((SleepStatisticBase<TimeSpan>)dayStats).InnerValue, IndicatorColorType.NoIndicator);

                        break;
                    }

                    case SleepStatisticBase<int> todayWithInt:
                    {
                        comparsion = new StatisticIntValue(todayWithInt.InnerValue - ((SleepStatisticBase<int>)dayStats).InnerValue, IndicatorColorType.NoIndicator);

                        break;
                    }

                    // Statistics that are neither TimeSpan nor int based get a zero comparison
                    // instead of a difference.
                    default:
                        comparsion = new StatisticZeroValue();

                        break;
                }

                result.Comparsion = comparsion;
            }

            return result;
        }
	}
}
