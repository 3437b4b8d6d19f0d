using Xamarin.Forms;

namespace XamarinForms.Core.Controls
{
    /// <summary>
    /// Overlays its children and shows only the one at SelectedIndex, loading it first when it is
    /// a LazyView. Nothing is loaded before the switcher has a binding context, so a bound
    /// SelectedIndex decides which child loads first.
    /// </summary>
    public class ViewSwitcher : Grid
    {
        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(ViewSwitcher), 0, BindingMode.TwoWay, propertyChanged: OnSelectedIndexChanged);

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        protected override void OnChildAdded(Element child)
        {
            base.OnChildAdded(child);
            UpdateChildren(BindingContext != null);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            UpdateChildren(BindingContext != null);
        }

        private static void OnSelectedIndexChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((ViewSwitcher)bindable).UpdateChildren(true);
        }

        private void UpdateChildren(bool loadSelected)
        {
            for (var i = 0; i < Children.Count; i++)
            {
                var child = Children[i];
                var isSelected = i == SelectedIndex;
                if (isSelected && loadSelected && child is ILazyView lazyView)
                {
                    lazyView.LoadView();
                }

                child.IsVisible = isSelected;
            }
        }
    }
}
