// Stand-in for Syncfusion.SfChart.XForms: the series with their data, colours and data markers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    /// <summary>
    /// A series plotting ItemsSource: each item is a point whose X and Y are read from the
    /// properties named by XBindingPath and YBindingPath. An item whose Y is null is not plotted.
    /// </summary>
    public abstract class ChartSeries : BindableObject
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ChartSeries), null, propertyChanged: OnItemsSourceChanged);

        public static readonly BindableProperty XBindingPathProperty =
            BindableProperty.Create(nameof(XBindingPath), typeof(string), typeof(ChartSeries), null, propertyChanged: OnLayoutPropertyChanged);

        public static readonly BindableProperty YBindingPathProperty =
            BindableProperty.Create(nameof(YBindingPath), typeof(string), typeof(ChartSeries), null, propertyChanged: OnLayoutPropertyChanged);

        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create(nameof(Color), typeof(Color), typeof(ChartSeries), Color.Default);

        public static readonly BindableProperty IsVisibleProperty =
            BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(ChartSeries), true, propertyChanged: OnLayoutPropertyChanged);

        private ChartDataMarker _dataMarker;

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public string XBindingPath
        {
            get => (string)GetValue(XBindingPathProperty);
            set => SetValue(XBindingPathProperty, value);
        }

        public string YBindingPath
        {
            get => (string)GetValue(YBindingPathProperty);
            set => SetValue(YBindingPathProperty, value);
        }

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public bool IsVisible
        {
            get => (bool)GetValue(IsVisibleProperty);
            set => SetValue(IsVisibleProperty, value);
        }

        public ChartColorModel ColorModel { get; set; } = new ChartColorModel();

        /// <summary>
        /// The markers at the points; their labels exist only while it is set and ShowLabel is true.
        /// </summary>
        public ChartDataMarker DataMarker
        {
            get => _dataMarker;
            set
            {
                if (_dataMarker != null)
                {
                    _dataMarker.PropertyChanged -= DataMarker_PropertyChanged;
                }

                _dataMarker = value;
                if (value != null)
                {
                    value.PropertyChanged += DataMarker_PropertyChanged;
                }

                OnLayoutChanged();
            }
        }

        /// <summary>
        /// Stand-in only: the marker labels of the last layout, after the DataMarkerLabelCreated
        /// handlers.
        /// </summary>
        public IReadOnlyList<ChartDataMarkerLabel> DataMarkerLabels { get; private set; } = Array.Empty<ChartDataMarkerLabel>();

        public event EventHandler<ChartDataMarkerLabelCreatedEventArgs> DataMarkerLabelCreated;

        internal event EventHandler LayoutChanged;

        internal IEnumerable<(object Item, object X, double? Y)> GetPoints()
        {
            foreach (var item in ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>())
            {
                var y = ReadValue(item, YBindingPath);
                yield return (item, ReadValue(item, XBindingPath), y == null ? (double?)null : Convert.ToDouble(y, CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Creates a label holding the Y value for each plotted point of a visible series and
        /// raises DataMarkerLabelCreated for it.
        /// </summary>
        internal void LayoutDataMarkers()
        {
            var labels = new List<ChartDataMarkerLabel>();
            if (IsVisible && DataMarker?.ShowLabel == true)
            {
                foreach (var point in GetPoints().Where(x => x.Y.HasValue).ToArray())
                {
                    var label = new ChartDataMarkerLabel(point.Item, point.Y.Value.ToString(CultureInfo.CurrentCulture));
                    DataMarkerLabelCreated?.Invoke(this, new ChartDataMarkerLabelCreatedEventArgs(label));
                    labels.Add(label);
                }
            }

            DataMarkerLabels = labels;
        }

        private static object ReadValue(object item, string path)
        {
            return string.IsNullOrEmpty(path) ? null : item?.GetType().GetProperty(path)?.GetValue(item);
        }

        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var series = (ChartSeries)bindable;
            if (oldValue is INotifyCollectionChanged oldCollection)
            {
                oldCollection.CollectionChanged -= series.ItemsSource_CollectionChanged;
            }

            if (newValue is INotifyCollectionChanged newCollection)
            {
                newCollection.CollectionChanged += series.ItemsSource_CollectionChanged;
            }

            series.OnLayoutChanged();
        }

        private protected static void OnLayoutPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((ChartSeries)bindable).OnLayoutChanged();
        }

        private void ItemsSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnLayoutChanged();
        }

        private void DataMarker_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnLayoutChanged();
        }

        private void OnLayoutChanged()
        {
            LayoutChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Points joined by a line.
    /// </summary>
    public class LineSeries : ChartSeries
    {
        public static readonly BindableProperty StrokeWidthProperty =
            BindableProperty.Create(nameof(StrokeWidth), typeof(double), typeof(LineSeries), 1.0);

        public double StrokeWidth
        {
            get => (double)GetValue(StrokeWidthProperty);
            set => SetValue(StrokeWidthProperty, value);
        }

        /// <summary>
        /// Dash and gap lengths; null draws a solid line.
        /// </summary>
        public double[] StrokeDashArray { get; set; }
    }

    /// <summary>
    /// One bar per point.
    /// </summary>
    public class ColumnSeries : ChartSeries
    {
        public DataMarkerPosition DataMarkerPosition { get; set; }

        public CornerRadius CornerRadius { get; set; }
    }

    public enum DataMarkerPosition
    {
        Auto,
        Top
    }

    /// <summary>
    /// The markers of a series' points and whether they carry a label.
    /// </summary>
    public class ChartDataMarker : BindableObject
    {
        public static readonly BindableProperty ShowLabelProperty =
            BindableProperty.Create(nameof(ShowLabel), typeof(bool), typeof(ChartDataMarker), true);

        public bool ShowLabel
        {
            get => (bool)GetValue(ShowLabelProperty);
            set => SetValue(ShowLabelProperty, value);
        }

        public LabelContent LabelContent { get; set; }
    }

    /// <summary>
    /// What a data marker label shows.
    /// </summary>
    public enum LabelContent
    {
        YValue
    }

    /// <summary>
    /// The label of one point: its text, the item it stands for and its style.
    /// </summary>
    public class ChartDataMarkerLabel
    {
        internal ChartDataMarkerLabel(object data, string label)
        {
            Data = data;
            Label = label;
        }

        public string Label { get; set; }

        public object Data { get; }

        public DataMarkerLabelStyle LabelStyle { get; set; }
    }

    /// <summary>
    /// One data marker label being created; the handler may change its text and style.
    /// </summary>
    public class ChartDataMarkerLabelCreatedEventArgs : EventArgs
    {
        internal ChartDataMarkerLabelCreatedEventArgs(ChartDataMarkerLabel dataMarkerLabel)
        {
            DataMarkerLabel = dataMarkerLabel;
        }

        public ChartDataMarkerLabel DataMarkerLabel { get; }
    }

    /// <summary>
    /// The colours of a series: one colour (Default) or one brush per point in order (Custom).
    /// </summary>
    public class ChartColorModel
    {
        public ChartColorPalette Palette { get; set; }

        public ChartColorCollection CustomBrushes { get; set; } = new ChartColorCollection();
    }

    public enum ChartColorPalette
    {
        Default,
        Custom
    }

    public class ChartColorCollection : List<Color>
    {
    }
}
