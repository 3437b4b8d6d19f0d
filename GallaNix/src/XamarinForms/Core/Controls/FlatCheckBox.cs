using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;

namespace XamarinForms.Core.Controls
{
    /// <summary>
    /// A flat option button with an optional icon and a text. A tap (TouchEffect command) checks
    /// it, radio style; the background shows SelectedColor when checked, UnselectedColor
    /// otherwise.
    /// </summary>
    public class FlatCheckBox : ContentView
    {
        public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(FlatCheckBox), false, BindingMode.TwoWay, propertyChanged: OnVisualChanged);

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(FlatCheckBox), null);

        public static readonly BindableProperty IconProperty =
            BindableProperty.Create(nameof(Icon), typeof(ImageSource), typeof(FlatCheckBox), null, propertyChanged: OnVisualChanged);

        public static readonly BindableProperty SelectedColorProperty =
            BindableProperty.Create(nameof(SelectedColor), typeof(Color), typeof(FlatCheckBox), Color.LightGray, propertyChanged: OnVisualChanged);

        public static readonly BindableProperty UnselectedColorProperty =
            BindableProperty.Create(nameof(UnselectedColor), typeof(Color), typeof(FlatCheckBox), Color.Transparent, propertyChanged: OnVisualChanged);

        public static readonly BindableProperty RippleColorProperty =
            BindableProperty.Create(nameof(RippleColor), typeof(Color), typeof(FlatCheckBox), Color.Default);

        public static readonly BindableProperty TextTransformProperty =
            BindableProperty.Create(nameof(TextTransform), typeof(TextTransform), typeof(FlatCheckBox), TextTransform.Default);

        private readonly Frame _frame;
        private readonly Image _image;

        public FlatCheckBox()
        {
            _image = new Image { WidthRequest = 24, HeightRequest = 24, VerticalOptions = LayoutOptions.Center };

            var label = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            label.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
            label.SetBinding(Label.TextTransformProperty, new Binding(nameof(TextTransform), source: this));

            _frame = new Frame
            {
                HasShadow = false,
                Padding = new Thickness(8, 0),
                Content = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Center,
                    Spacing = 8,
                    Children = { _image, label }
                }
            };

            TouchEffect.SetCommand(this, new Command(() => IsChecked = true));
            TouchEffect.SetNativeAnimation(this, true);
            SetBinding(TouchEffect.NativeAnimationColorProperty, new Binding(nameof(RippleColor), source: this));

            Content = _frame;
            UpdateVisual();
        }

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public ImageSource Icon
        {
            get => (ImageSource)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public Color SelectedColor
        {
            get => (Color)GetValue(SelectedColorProperty);
            set => SetValue(SelectedColorProperty, value);
        }

        public Color UnselectedColor
        {
            get => (Color)GetValue(UnselectedColorProperty);
            set => SetValue(UnselectedColorProperty, value);
        }

        /// <summary>
        /// Colour of the press ripple (TouchEffect.NativeAnimationColor).
        /// </summary>
        public Color RippleColor
        {
            get => (Color)GetValue(RippleColorProperty);
            set => SetValue(RippleColorProperty, value);
        }

        public TextTransform TextTransform
        {
            get => (TextTransform)GetValue(TextTransformProperty);
            set => SetValue(TextTransformProperty, value);
        }

        private static void OnVisualChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((FlatCheckBox)bindable).UpdateVisual();
        }

        private void UpdateVisual()
        {
            _frame.BackgroundColor = IsChecked ? SelectedColor : UnselectedColor;
            _image.Source = Icon;
            _image.IsVisible = Icon != null;
        }
    }
}
