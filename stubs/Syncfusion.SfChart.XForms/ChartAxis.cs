// Stand-in for Syncfusion.SfChart.XForms: the axes and the label-created event they raise.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    /// <summary>
    /// An axis of the chart. When the chart lays out, it creates one label per step, raises
    /// LabelCreated for each so the handler may rewrite the text, and keeps the result in
    /// VisibleLabels.
    /// </summary>
    public abstract class ChartAxis : BindableObject
    {
        public static readonly BindableProperty IntervalProperty =
            BindableProperty.Create(nameof(Interval), typeof(double?), typeof(ChartAxis), null, propertyChanged: OnLayoutPropertyChanged);

        /// <summary>
        /// Step between labels; null lets the axis choose.
        /// </summary>
        public double? Interval
        {
            get => (double?)GetValue(IntervalProperty);
            set => SetValue(IntervalProperty, value);
        }

        public double LabelRotationAngle { get; set; }

        public bool ShowMajorGridLines { get; set; } = true;

        public ChartLineStyle AxisLineStyle { get; set; }

        public ChartAxisLabelStyle LabelStyle { get; set; }

        /// <summary>
        /// Stand-in only: the label texts of the last layout, after the LabelCreated handlers.
        /// </summary>
        public IReadOnlyList<string> VisibleLabels { get; private set; } = Array.Empty<string>();

        public event EventHandler<ChartAxisLabelEventArgs> LabelCreated;

        internal event EventHandler LayoutChanged;

        internal void LayoutLabels(IReadOnlyList<object> values)
        {
            var labels = new List<string>();
            foreach (var (position, content) in CreateLabels(values))
            {
                var args = new ChartAxisLabelEventArgs(content, position);
                LabelCreated?.Invoke(this, args);
                labels.Add(args.LabelContent);
            }

            VisibleLabels = labels;
        }

        /// <summary>
        /// The labels for the plotted values (X values on the primary axis, Y on the secondary).
        /// </summary>
        internal abstract IEnumerable<(double Position, string Content)> CreateLabels(IReadOnlyList<object> values);

        private protected string Format(object value)
        {
            return value is IFormattable formattable
                ? formattable.ToString(LabelStyle?.LabelFormat, CultureInfo.CurrentCulture)
                : value?.ToString();
        }

        private protected static void OnLayoutPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var axis = (ChartAxis)bindable;
            axis.LayoutChanged?.Invoke(axis, EventArgs.Empty);
        }
    }

    /// <summary>
    /// A value axis: labels from Minimum to Maximum every Interval. Without Minimum the range starts
    /// at zero or the lowest value; without Maximum it ends at the highest value rounded up to a
    /// step. With no values and no Maximum there are no labels.
    /// </summary>
    public class NumericalAxis : ChartAxis
    {
        public static readonly BindableProperty MinimumProperty =
            BindableProperty.Create(nameof(Minimum), typeof(double?), typeof(NumericalAxis), null, propertyChanged: OnLayoutPropertyChanged);

        public static readonly BindableProperty MaximumProperty =
            BindableProperty.Create(nameof(Maximum), typeof(double?), typeof(NumericalAxis), null, propertyChanged: OnLayoutPropertyChanged);

        public double? Minimum
        {
            get => (double?)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public double? Maximum
        {
            get => (double?)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        internal override IEnumerable<(double Position, string Content)> CreateLabels(IReadOnlyList<object> values)
        {
            var numbers = values.Cast<double>().ToArray();
            if (numbers.Length == 0 && !(Minimum.HasValue && Maximum.HasValue))
            {
                yield break;
            }

            var low = Minimum ?? Math.Min(0, numbers.Min());
            var high = Maximum ?? numbers.Max();
            var interval = Interval > 0 ? Interval.Value : GetAutoInterval(high - low);
            if (!Minimum.HasValue)
            {
                low = Math.Floor(low / interval) * interval;
            }

            if (!Maximum.HasValue)
            {
                high = Math.Ceiling(high / interval) * interval;
            }

            for (var i = 0; low + i * interval <= high + interval * 1e-9; i++)
            {
                var position = Math.Round(low + i * interval, 10);
                yield return (position, Format(position));
            }
        }

        /// <summary>
        /// About five steps over the range, rounded to 1, 2 or 5 times a power of ten.
        /// </summary>
        private static double GetAutoInterval(double range)
        {
            var raw = range / 5;
            if (raw <= 0)
            {
                return 1;
            }

            var magnitude = Math.Pow(10, Math.Floor(Math.Log10(raw)));
            var normalized = raw / magnitude;
            var step = normalized <= 1 ? 1 : normalized <= 2 ? 2 : normalized <= 5 ? 5 : 10;
            return step * magnitude;
        }
    }

    /// <summary>
    /// A category axis of dates: one label per distinct X value, in the order they come, every
    /// Interval-th one (1 when not set), formatted with LabelStyle.LabelFormat.
    /// </summary>
    public class DateTimeCategoryAxis : ChartAxis
    {
        public DateTimeIntervalType IntervalType { get; set; }

        internal override IEnumerable<(double Position, string Content)> CreateLabels(IReadOnlyList<object> values)
        {
            var categories = values.Where(x => x != null).Distinct().ToArray();
            var step = Math.Max(1, (int)(Interval ?? 1));
            for (var i = 0; i < categories.Length; i += step)
            {
                yield return (i, Format(categories[i]));
            }
        }
    }

    public enum DateTimeIntervalType
    {
        Auto,
        Days
    }

    /// <summary>
    /// One axis label being created; the handler may replace LabelContent.
    /// </summary>
    public class ChartAxisLabelEventArgs : EventArgs
    {
        internal ChartAxisLabelEventArgs(string labelContent, double position)
        {
            LabelContent = labelContent;
            Position = position;
        }

        public string LabelContent { get; set; }

        /// <summary>
        /// The label's value on a numerical axis, its index on a category axis.
        /// </summary>
        public double Position { get; }
    }

    /// <summary>
    /// The chart's title.
    /// </summary>
    public class ChartTitle : BindableObject
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(ChartTitle), string.Empty);

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(ChartTitle), Color.Default);

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public double FontSize { get; set; }

        public FontAttributes FontAttributes { get; set; }

        public Color BackgroundColor { get; set; } = Color.Default;

        public Color BorderColor { get; set; } = Color.Default;

        public TextAlignment TextAlignment { get; set; }

        public Thickness Margin { get; set; }
    }

    /// <summary>
    /// How a line (an axis line) is stroked.
    /// </summary>
    public class ChartLineStyle : BindableObject
    {
        public static readonly BindableProperty StrokeWidthProperty =
            BindableProperty.Create(nameof(StrokeWidth), typeof(double), typeof(ChartLineStyle), 1.0);

        public static readonly BindableProperty StrokeColorProperty =
            BindableProperty.Create(nameof(StrokeColor), typeof(Color), typeof(ChartLineStyle), Color.Default);

        public double StrokeWidth
        {
            get => (double)GetValue(StrokeWidthProperty);
            set => SetValue(StrokeWidthProperty, value);
        }

        public Color StrokeColor
        {
            get => (Color)GetValue(StrokeColorProperty);
            set => SetValue(StrokeColorProperty, value);
        }
    }

    /// <summary>
    /// How a label is shown.
    /// </summary>
    public class ChartLabelStyle : BindableObject
    {
        public static readonly BindableProperty BackgroundColorProperty =
            BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(ChartLabelStyle), Color.Default);

        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(ChartLabelStyle), Color.Default);

        public Color BackgroundColor
        {
            get => (Color)GetValue(BackgroundColorProperty);
            set => SetValue(BackgroundColorProperty, value);
        }

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public double FontSize { get; set; }
    }

    /// <summary>
    /// How axis labels are shown; LabelFormat is a .NET format string for the label's value.
    /// </summary>
    public class ChartAxisLabelStyle : ChartLabelStyle
    {
        public string LabelFormat { get; set; }
    }

    /// <summary>
    /// How one data marker label is shown.
    /// </summary>
    public class DataMarkerLabelStyle : ChartLabelStyle
    {
        public double LabelPadding { get; set; }

        public double Angle { get; set; }
    }
}
