// Stand-in for Syncfusion.SfChart.XForms: the chart view. It lays out its labels instead of drawing them.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    /// <summary>
    /// A chart with a title, a primary (X) axis, a secondary (Y) axis and series. Whenever a series'
    /// data or visibility, a data marker, or an axis range changes, the chart lays out its labels:
    /// each visible series raises DataMarkerLabelCreated per plotted point, the primary axis raises
    /// LabelCreated per category of the X values, and the secondary axis per interval step over the Y
    /// values.
    /// </summary>
    public class SfChart : View
    {
        private ChartTitle _title = new ChartTitle();
        private ChartAxis _primaryAxis;
        private ChartAxis _secondaryAxis;

        public SfChart()
        {
            Series.CollectionChanged += Series_CollectionChanged;
        }

        public ChartTitle Title
        {
            get => _title;
            set
            {
                _title = value;
                if (value != null)
                {
                    SetInheritedBindingContext(value, BindingContext);
                }
            }
        }

        public ChartAxis PrimaryAxis
        {
            get => _primaryAxis;
            set
            {
                DetachAxis(_primaryAxis);
                _primaryAxis = value;
                AttachAxis(value);
            }
        }

        public ChartAxis SecondaryAxis
        {
            get => _secondaryAxis;
            set
            {
                DetachAxis(_secondaryAxis);
                _secondaryAxis = value;
                AttachAxis(value);
            }
        }

        public ObservableCollection<ChartSeries> Series { get; } = new ObservableCollection<ChartSeries>();

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            foreach (var part in Series.Cast<BindableObject>().Concat(new BindableObject[] { _title, _primaryAxis, _secondaryAxis }))
            {
                if (part != null)
                {
                    SetInheritedBindingContext(part, BindingContext);
                }
            }
        }

        private void AttachAxis(ChartAxis axis)
        {
            if (axis != null)
            {
                SetInheritedBindingContext(axis, BindingContext);
                axis.LayoutChanged += Axis_LayoutChanged;
                LayoutAxis(axis);
            }
        }

        private void DetachAxis(ChartAxis axis)
        {
            if (axis != null)
            {
                axis.LayoutChanged -= Axis_LayoutChanged;
            }
        }

        private void Series_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (ChartSeries series in e.OldItems ?? Array.Empty<ChartSeries>())
            {
                series.LayoutChanged -= Series_LayoutChanged;
            }

            foreach (ChartSeries series in e.NewItems ?? Array.Empty<ChartSeries>())
            {
                SetInheritedBindingContext(series, BindingContext);
                series.LayoutChanged += Series_LayoutChanged;
                series.LayoutDataMarkers();
            }

            LayoutAxis(_primaryAxis);
            LayoutAxis(_secondaryAxis);
        }

        /// <summary>
        /// A series' change lays out its own markers and both axes, whose range it is part of.
        /// </summary>
        private void Series_LayoutChanged(object sender, EventArgs e)
        {
            ((ChartSeries)sender).LayoutDataMarkers();
            LayoutAxis(_primaryAxis);
            LayoutAxis(_secondaryAxis);
        }

        private void Axis_LayoutChanged(object sender, EventArgs e)
        {
            LayoutAxis((ChartAxis)sender);
        }

        /// <summary>
        /// The primary axis labels the X values of the visible series, the secondary their Y values.
        /// </summary>
        private void LayoutAxis(ChartAxis axis)
        {
            if (axis == null)
            {
                return;
            }

            var points = Series.Where(x => x.IsVisible).SelectMany(x => x.GetPoints()).ToArray();
            axis.LayoutLabels(axis == _primaryAxis
                ? points.Select(x => x.X).ToArray()
                : points.Where(x => x.Y.HasValue).Select(x => (object)x.Y.Value).ToArray());
        }
    }
}
