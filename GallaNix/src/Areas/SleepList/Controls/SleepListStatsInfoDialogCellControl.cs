using System;
using GallaNix.Areas.SleepStats.Models.Stats.Base;
using GallaNix.Infrastructure.Controls;
using GallaNix.Models;
using Xamarin.Forms;

namespace GallaNix.Areas.SleepList.Controls
{
    /// <summary>
    /// A cell of the statistic info dialog: the day, its value and, when Data has a comparison,
    /// "more by" or "less by" the absolute difference.
    /// </summary>
    public sealed class SleepListStatsInfoDialogCellControl : StackLayout
    {
        private readonly SettingsLabel _date = new SettingsLabel { Margin = new Thickness(-16, 0, 0, 0) };
        private readonly StatisticValueWithBackgroundView _value = new StatisticValueWithBackgroundView { HorizontalOptions = LayoutOptions.Start };
        private readonly SleepListDialogComparsionView _comparsion = new SleepListDialogComparsionView { IsVisible = false };
        private SleepListStatsInfoDialogCellModel _data;

        public SleepListStatsInfoDialogCellControl()
        {
            Spacing = 0;
            Children.Add(_date);
            Children.Add(_value);
            Children.Add(_comparsion);
        }

        public SleepListStatsInfoDialogCellModel Data
        {
            get => _data;
            set
            {
                _data = value;
                _date.Text = value?.DateString;
                _value.Value = value?.Value;
                ShowComparsion(value?.Comparsion);
            }
        }

        /// <summary>
        /// A positive difference means the current day is higher ("more by"), a negative one lower;
        /// a zero difference shows no header.
        /// </summary>
        private void ShowComparsion(StatisticValueBase comparsion)
        {
            _comparsion.IsVisible = comparsion != null;
            if (comparsion == null)
            {
                return;
            }

            switch (comparsion)
            {
                case StatisticTimeSpanValue timeValue:
                    _comparsion.Sign = timeValue.Value == TimeSpan.Zero ? (bool?)null : timeValue.Value > TimeSpan.Zero;
                    _comparsion.Value = new StatisticTimeSpanValue(timeValue.Value.Duration(), IndicatorColorType.NoIndicator);
                    break;
                case StatisticIntValue intValue:
                    _comparsion.Sign = intValue.Value == 0 ? (bool?)null : intValue.Value > 0;
                    _comparsion.Value = new StatisticIntValue(Math.Abs(intValue.Value), IndicatorColorType.NoIndicator);
                    break;
                default:
                    _comparsion.Sign = null;
                    _comparsion.Value = comparsion;
                    break;
            }
        }
    }
}
