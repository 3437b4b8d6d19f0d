using System.Collections.Generic;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace XamarinForms.Core.Controls
{
    /// <summary>
    /// A row of segments (iOS style); tapping a segment makes it SelectedSegment.
    /// </summary>
    public class SegmentedControl : ContentView
    {
        public static readonly BindableProperty ChildrenProperty =
            BindableProperty.Create(nameof(Children), typeof(IList<SegmentedControlOption>), typeof(SegmentedControl), null, propertyChanged: OnChildrenChanged);

        public static readonly BindableProperty SelectedSegmentProperty =
            BindableProperty.Create(nameof(SelectedSegment), typeof(int), typeof(SegmentedControl), 0, BindingMode.TwoWay, propertyChanged: OnSelectedSegmentChanged);

        public static readonly BindableProperty TintColorProperty =
            BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(SegmentedControl), Color.FromRgb(0, 122, 255), propertyChanged: OnSelectedSegmentChanged);

        private readonly Grid _grid = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
        private readonly List<Label> _segments = new List<Label>();

        public SegmentedControl()
        {
            // The Frame clips the segments' backgrounds to its rounded corners. UpdateColors sets
            // its border colour.
            Content = new Frame { HasShadow = false, Padding = 0, CornerRadius = 6, IsClippedToBounds = true, Content = _grid };
            // Property-changed callbacks do not run for defaults, so the default tint is applied
            // here.
            UpdateColors();
        }

        public new IList<SegmentedControlOption> Children
        {
            get => (IList<SegmentedControlOption>)GetValue(ChildrenProperty);
            set => SetValue(ChildrenProperty, value);
        }

        public int SelectedSegment
        {
            get => (int)GetValue(SelectedSegmentProperty);
            set => SetValue(SelectedSegmentProperty, value);
        }

        /// <summary>
        /// Colour of the border, of the selected segment and of the other segments' text.
        /// </summary>
        public Color TintColor
        {
            get => (Color)GetValue(TintColorProperty);
            set => SetValue(TintColorProperty, value);
        }

        private static void OnChildrenChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (SegmentedControl)bindable;
            // Detach from the old list so its later changes no longer rebuild this control or keep
            // it referenced.
            if (oldValue is INotifyCollectionChanged oldCollection)
            {
                oldCollection.CollectionChanged -= control.OnCollectionChanged;
            }

            if (newValue is INotifyCollectionChanged newCollection)
            {
                // An observable list rebuilds the segments on every add, remove or reset. Other
                // lists are read only when Children is set.
                newCollection.CollectionChanged += control.OnCollectionChanged;
            }

            control.BuildSegments();
        }

        private static void OnSelectedSegmentChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((SegmentedControl)bindable).UpdateColors();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            BuildSegments();
        }

        private void BuildSegments()
        {
            // Every rebuild recreates all labels and tap recognizers from scratch.
            _grid.Children.Clear();
            _grid.ColumnDefinitions.Clear();
            _segments.Clear();

            // A null list gives no segments.
            var options = Children ?? new List<SegmentedControlOption>();
            for (var i = 0; i < options.Count; i++)
            {
                // The for variable is shared by all iterations. Capturing i would make every tap
                // set options.Count.
                var index = i;
                var label = new Label
                {
                    Text = options[i].Text,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    Padding = new Thickness(8, 6)
                };
                var tap = new TapGestureRecognizer();
                tap.Tapped += (sender, e) => SelectedSegment = index;
                label.GestureRecognizers.Add(tap);

                // Star columns give every segment the same width.
                _grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                _grid.Children.Add(label, i, 0);
                _segments.Add(label);
            }

            UpdateColors();
        }

        private void UpdateColors()
        {
            ((Frame)Content).BorderColor = TintColor;
            for (var i = 0; i < _segments.Count; i++)
            {
                // SelectedSegment is not clamped. A value of -1, or one at or past the count,
                // leaves every segment unselected.
                var isSelected = i == SelectedSegment;
                _segments[i].BackgroundColor = isSelected ? TintColor : Color.Transparent;
                _segments[i].TextColor = isSelected ? Color.White : TintColor;
            }
        }
    }
}
