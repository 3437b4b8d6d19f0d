/*
 * Renders one chart row of daily statistic values with an optional median underneath. Setting Data
 * turns each value into a WeekReviewChartData point: time spans become whole minutes, and integers
 * are used as they are. It also picks the secondary axis interval and colours the columns either
 * by indicator type or with the theme's primary colour. The axis label handler checks that same
 * interval to decide whether labels are minutes that need hours-and-minutes text. The data marker
 * handler styles each value label by its indicator colour type and tilts it as the number of
 * columns grows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GallaNix.Areas.SleepStats.Models.ShortReview;
using GallaNix.Areas.SleepStats.Models.Stats.Base;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Infrastructure.Settings;
using GallaNix.Models;
using GallaNix.Resources;
using Syncfusion.SfChart.XForms;
using Xamarin.Forms;

namespace GallaNix.Areas.SleepStats.Controls.WeekReview
{
    public partial class WeekReviewRowControl : ContentView
    {
        public WeekReviewRowControl()
        {
            // InitializeComponent assigns the named elements (chart, primarySeries, secondaryAxis,
            // ctrlMedian and others) that the property-changed callbacks below write to, so it has
            // to run before any bound value arrives.
            InitializeComponent();
        }

        #region Header

        public static readonly BindableProperty HeaderProperty =
            BindableProperty.Create(nameof(Header),
                                    typeof(string),
                                    typeof(WeekReviewRowControl),
                                    null,
                                    BindingMode.OneWay,
                                    null,
                                    OnHeaderChanged,
                                    null,
                                    null);

        public string Header
        {
            get => (string)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        /// <summary>
        /// A null header clears the title to an empty string; otherwise the text is upper-cased, so
        /// "sleep" is shown as "SLEEP".
        /// </summary>
        private static void OnHeaderChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((WeekReviewRowControl)bindable).chart.Title.Text = newValue?.ToString().ToUpper() ?? string.Empty;
        }

        #endregion

        #region Data

        public static readonly BindableProperty DataProperty =
            BindableProperty.Create(nameof(Data),
                                    typeof(IList<StatisticValueBase>),
                                    typeof(WeekReviewRowControl),
                                    null,
                                    BindingMode.OneWay,
                                    null,
                                    OnDataChanged,
                                    null,
                                    null);

        public IList<StatisticValueBase> Data
        {
            get => (IList<StatisticValueBase>)GetValue(DataProperty);
            set => SetValue(DataProperty, value);
        }

        /// <summary>
        /// Rebuilds the whole series from the new list on every change rather than updating it in
        /// place; a null list produces an empty items source and an empty palette.
        /// </summary>
        private static void OnDataChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (WeekReviewRowControl)bindable;
            var data = (IList<StatisticValueBase>)newValue;

            var rawData = new List<WeekReviewChartData>(data?.Count ?? default);
            if (data != null)
            {
                // The time-span check runs first, so a list mixing both kinds gets the 60
                // interval; if neither kind is present the interval keeps its previous value.
                if (data.Any(x => x is StatisticTimeSpanValue))
                {
                    // An interval of 60 minutes gives one axis step per hour, and
                    // SecondaryAxis_OnLabelCreated treats exactly 60 as the sign that axis values
                    // are minutes.
                    control.secondaryAxis.Interval = 60.0;
                }
                else if (data.Any(x => x is StatisticIntValue))
                {
                    control.secondaryAxis.Interval = 1.0;
                }

                foreach (var item in data)
                {
                    var chartData = new WeekReviewChartData()
                    {
                        Date = item.Date,
                        RawData = item
                    };

                    // For example, 7 h 30 min 40 s becomes 450, because the cast drops the
                    // fractional minute; items of any other subtype keep the default Value.
                    if (item is StatisticTimeSpanValue timeSpanValue)
                    {
                        chartData.Value = (int)timeSpanValue.Value.TotalMinutes;
                    }
                    else if (item is StatisticIntValue intValue)
                    {
                        chartData.Value = intValue.Value;
                    }

                    rawData.Add(chartData);
                }
            }

            // Points keep the input order, which is also the order GeneratePalette adds brushes,
            // so each column lines up with its brush.
            control.primarySeries.ItemsSource = rawData;

            // The setting is read only when Data changes, so toggling it has no visible effect
            // until the next Data assignment.
            if (SleepTableStatsSettings.ShowSleepIndicatorsOnStats)
            {
                control.primarySeries.ColorModel.Palette = ChartColorPalette.Custom;
                var customBrushes = GeneratePalette(rawData);
                control.primarySeries.ColorModel.CustomBrushes = customBrushes;
            }
            else
            {
                control.primarySeries.ColorModel.Palette = ChartColorPalette.Default;
                // Uses one series colour that follows the light or dark theme, instead of
                // per-column brushes.
                control.primarySeries.SetAppThemeColor(ChartSeries.ColorProperty, 
                                                        ColorsNew.PrimaryLight,
                                                        ColorsNew.PrimaryDark);
            }
        }

        #endregion

        #region MedianValues

        public static readonly BindableProperty MedianValueProperty =
            BindableProperty.Create(nameof(MedianValue),
                                    typeof(StatisticValueBase),
                                    typeof(WeekReviewRowControl),
                                    null,
                                    BindingMode.OneWay,
                                    null,
                                    OnAverageValuesChanged,
                                    null,
                                    null);

        public StatisticValueBase MedianValue
        {
            get => (StatisticValueBase)GetValue(MedianValueProperty);
            set => SetValue(MedianValueProperty, value);
        }

        /// <summary>
        /// Handles MedianValue despite its name: a non-null value fills and shows the median
        /// container, and null hides it.
        /// </summary>
        private static void OnAverageValuesChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (WeekReviewRowControl)bindable;
            var newView = (StatisticValueBase)newValue;

            if (newView != null)
            {
                control.ctrlMedianContainer.IsVisible = true;

                // The localized caption is set again on each change, with a colon appended.
                control.lblMedian.Text = LocalizedResources.MedianValue + ":";
                control.ctrlMedian.Value = newView;
            }
            else
            {
                control.ctrlMedianContainer.IsVisible = false;
            }
        }

        #endregion

        /// <summary>
        /// Only labels on an axis whose interval is exactly 60 are converted from minutes to
        /// hours-and-minutes text; integer axes (interval 1) keep the chart's own labels.
        /// </summary>
        private void SecondaryAxis_OnLabelCreated(object sender, ChartAxisLabelEventArgs e)
        {
            var axis = (NumericalAxis)sender;
            if (axis.Interval.HasValue && axis.Interval.GetValueOrDefault().Equals(60.0))
            {
                e.LabelContent = GetLabel(e.LabelContent);
            }
        }

        private void PrimarySeries_OnDataMarkerLabelCreated(object sender, ChartDataMarkerLabelCreatedEventArgs e)
        {
            // Empty labels and labels whose point has no RawData are left untouched, keeping the
            // chart's default style.
            if (string.IsNullOrEmpty(e.DataMarkerLabel?.Label))
            {
                return;
            }

            if (e.DataMarkerLabel.Data is WeekReviewChartData data)
            {
                if (data.RawData == null)
                {
                    return;
                }

                // A new style object replaces the previous one, so the themed colours and the
                // angle set below land on this fresh instance.
                e.DataMarkerLabel.LabelStyle = new DataMarkerLabelStyle()
                {
                    FontSize = 10,
                    LabelPadding = 2
                };

                Color backgroundLight, backgroundDark, borderLight, borderDark;

                // GreatNorm maps to the neutral colours, Norm to positive, LessNorm to negative,
                // and any other type to the primary colours; each pair switches with the light or
                // dark theme.
                switch (data.RawData.ColorType)
                {
                    case IndicatorColorType.GreatNorm:
                        backgroundLight = ColorsNew.NeutralBackgroundLight;
                        backgroundDark = ColorsNew.NeutralBackgroundDark;
                        borderLight = ColorsNew.NeutralBorderLight;
                        borderDark = ColorsNew.NeutralBorderDark;
                        break;
                    case IndicatorColorType.Norm:
                        backgroundLight = ColorsNew.PositiveBackgroundLight;
                        backgroundDark = ColorsNew.PositiveBackgroundDark;
                        borderLight = ColorsNew.PositiveBorderLight;
                        borderDark = ColorsNew.PositiveBorderDark;
                        break;
                    case IndicatorColorType.LessNorm:
                        backgroundLight = ColorsNew.NegativeBackgroundLight;
                        backgroundDark = ColorsNew.NegativeBackgroundDark;
                        borderLight = ColorsNew.NegativeBorderLight;
                        borderDark = ColorsNew.NegativeBorderDark;
                        break;
                    default:
                        backgroundLight = ColorsNew.PrimaryBackgroundLight;
                        backgroundDark = ColorsNew.PrimaryBackgroundDark;
                        borderLight = ColorsNew.PrimaryLight;
                        borderDark = ColorsNew.PrimaryDark;
                        break;
                }

                e.DataMarkerLabel.LabelStyle
                    .SetAppThemeColor(ChartLabelStyle.BackgroundColorProperty, backgroundLight, backgroundDark);

                e.DataMarkerLabel.LabelStyle
                    .SetAppThemeColor(ChartLabelStyle.BorderColorProperty, borderLight, borderDark);

                // The label arrives as the raw Value number, so time-span points are rewritten as
                // hours and minutes, and integer points are parsed and printed again as a plain
                // integer.
                switch (data.RawData)
                {
                    case StatisticTimeSpanValue timeSpanValue:
                        e.DataMarkerLabel.Label = GetLabel(e.DataMarkerLabel.Label);
                        break;
                    case StatisticIntValue intValue:
                        // int.Parse needs whole-number text here; that holds when the chart prints
                        // the integer Value without decimals.
                        var intLabel = int.Parse(e.DataMarkerLabel.Label);
                        e.DataMarkerLabel.Label = intLabel.ToString();
                        break;
                }

                // Counts every item in the series, including those without RawData, so the tilt
                // depends on how many columns are drawn.
                var count = ((ColumnSeries)sender).ItemsSource.Cast<object>().Count();
                SetLabelAngle(count, e.DataMarkerLabel.LabelStyle);
            }
        }

        /// <summary>
        /// Builds the CustomBrushes list in the same order as rawData; null items or items without
        /// RawData get a transparent brush so their column is not visible.
        /// </summary>
        private static ChartColorCollection GeneratePalette(List<WeekReviewChartData> rawData)
        {
            var customBrushes = new ChartColorCollection();
            
            foreach (var item in rawData)
            {
                if (item?.RawData == null)
                {
                    customBrushes.Add(Color.Transparent);
                    continue;
                }

                switch (item.RawData.ColorType)
                {
                    case IndicatorColorType.GreatNorm:
                        // The theme is read from UserAppTheme once, when the palette is built,
                        // unlike the label colours, which use SetAppThemeColor and follow later
                        // theme switches.
                        if (Application.Current.UserAppTheme == OSAppTheme.Dark)
                        {
                            customBrushes.Add(ColorsNew.NeutralBorderDark);
                        }
                        else
                        {
                            customBrushes.Add(ColorsNew.NeutralBorderLight);
                        }
                        break;
                    case IndicatorColorType.Norm:
                        customBrushes.Add(Application.Current.UserAppTheme == OSAppTheme.Dark ? ColorsNew.PositiveBorderDark : ColorsNew.PositiveBorderLight);
                        break;
                    case IndicatorColorType.LessNorm:
                        customBrushes.Add(Application.Current.UserAppTheme == OSAppTheme.Dark ? ColorsNew.NegativeBorderDark : ColorsNew.NegativeBorderLight);
                        break;
                    case IndicatorColorType.NoIndicator:
                        customBrushes.Add(Application.Current.UserAppTheme == OSAppTheme.Dark ? ColorsNew.PrimaryLight : ColorsNew.PrimaryDark);
                        break;
                }
            }

            return customBrushes;
        }

        /// <summary>
        /// Treats the label as a minute count: "450" becomes a TimeSpan of 7 h 30 min, which is
        /// then formatted by the helper's short hours-and-minutes string.
        /// </summary>
        private static string GetLabel(string label)
        {
            var value = TimeSpan.FromMinutes(double.Parse(label));
            return StringHelper.GetHoursAndMinutesNominativeShortString(value);
        }

        /// <summary>
        /// Up to 8 columns keep labels horizontal, 9 or 10 tilt them to 315 degrees, and 11 or more
        /// turn them to 270 degrees, so a 14-day range gets upright labels.
        /// </summary>
        private static void SetLabelAngle(int daysCount, DataMarkerLabelStyle labelStyle)
        {
            if (daysCount <= 8)
            {
                labelStyle.Angle = 0.0;
                return;
            }

            if (daysCount <= 10)
            {
                labelStyle.Angle = 315.0;
                return;
            }

            labelStyle.Angle = 270.0;
        }
    }
}
