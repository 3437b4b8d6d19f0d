using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace XamarinForms.Core.Controls.Tabs
{
    /// <summary>
    /// A strip of equally wide tabs built from ItemsSource with ItemTemplate. Tapping a tab makes
    /// it SelectedIndex; the selected TabOption gets IsSelected.
    /// </summary>
    public class TabControl : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(TabControl), null, propertyChanged: OnItemsSourceChanged);

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(TabControl), null, propertyChanged: OnTemplateChanged);

        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(TabControl), 0, BindingMode.TwoWay, propertyChanged: OnSelectedIndexChanged);

        private readonly Grid _grid = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
        private List<object> _items = new List<object>();

        public TabControl()
        {
            Content = _grid;
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (TabControl)bindable;
            if (oldValue is INotifyCollectionChanged oldCollection)
            {
                oldCollection.CollectionChanged -= control.OnCollectionChanged;
            }

            if (newValue is INotifyCollectionChanged newCollection)
            {
                // An observable source rebuilds every tab on any change. Other sources are read
                // only when ItemsSource or ItemTemplate is set.
                newCollection.CollectionChanged += control.OnCollectionChanged;
            }

            control.BuildTabs();
        }

        private static void OnTemplateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((TabControl)bindable).BuildTabs();
        }

        private static void OnSelectedIndexChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((TabControl)bindable).UpdateSelection();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            BuildTabs();
        }

        private void BuildTabs()
        {
            _grid.Children.Clear();
            _grid.ColumnDefinitions.Clear();
            // This is a snapshot of the source, so edits to a non-observable source are not seen
            // until the next rebuild.
            _items = ItemsSource?.Cast<object>().ToList() ?? new List<object>();

            for (var i = 0; i < _items.Count; i++)
            {
                // The for variable is shared by all iterations. Capturing i would make every tap
                // set _items.Count.
                var index = i;
                var view = CreateTabView(_items[i]);
                // Each tab binds to its own item, which the template's bindings and the fallback
                // label's Name binding rely on.
                view.BindingContext = _items[i];

                var tap = new TapGestureRecognizer();
                tap.Tapped += (sender, e) => SelectedIndex = index;
                view.GestureRecognizers.Add(tap);

                // Star columns give every tab the same width.
                _grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                _grid.Children.Add(view, i, 0);
            }

            // New items have not had IsSelected set yet. A TabOption dropped from the source keeps
            // its last IsSelected.
            UpdateSelection();
        }

        private View CreateTabView(object item)
        {
            // A DataTemplateSelector picks a template per item, so tabs can differ.
            var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
            var content = template?.CreateContent();
            if (content is View view)
            {
                return view;
            }

            // ViewCell templates, as used for lists, also work; the cell's view becomes the tab.
            if (content is ViewCell cell)
            {
                return cell.View;
            }

            // With no template, or one that yields neither a View nor a ViewCell, the fallback is
            // a label bound to Name. It shows nothing for items without a Name property.
            var label = new Label { HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
            label.SetBinding(Label.TextProperty, nameof(TabOption.Name));
            return label;
        }

        private void UpdateSelection()
        {
            for (var i = 0; i < _items.Count; i++)
            {
                // Only TabOption items are told of the selection. SelectedIndex is not clamped, so
                // an index out of range leaves all tabs unselected.
                if (_items[i] is TabOption option)
                {
                    option.IsSelected = i == SelectedIndex;
                }
            }
        }
    }
}
