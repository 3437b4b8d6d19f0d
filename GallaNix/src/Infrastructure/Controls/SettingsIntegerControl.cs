using GallaNix.Resources;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;

namespace GallaNix.Infrastructure.Controls
{
    /// <summary>
    /// A settings row with Header and a stepper: minus and plus change Value by one within
    /// Minimum..Maximum. With CanBeNull a zero Value reads as not set and shows a dash.
    /// </summary>
    public sealed class SettingsIntegerControl : Grid
    {
        public static readonly BindableProperty HeaderProperty =
            BindableProperty.Create(nameof(Header), typeof(string), typeof(SettingsIntegerControl));

        /// <summary>
        /// TwoWay by default, so stepper changes flow back to a bound source without setting Mode.
        /// </summary>
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(int), typeof(SettingsIntegerControl), 0, BindingMode.TwoWay, propertyChanged: OnDisplayChanged);

        public static readonly BindableProperty MinimumProperty =
            BindableProperty.Create(nameof(Minimum), typeof(int), typeof(SettingsIntegerControl), 0);

        /// <summary>
        /// Unless Minimum and Maximum are set, the stepping range is 0 to int.MaxValue.
        /// </summary>
        public static readonly BindableProperty MaximumProperty =
            BindableProperty.Create(nameof(Maximum), typeof(int), typeof(SettingsIntegerControl), int.MaxValue);

        public static readonly BindableProperty CanBeNullProperty =
            BindableProperty.Create(nameof(CanBeNull), typeof(bool), typeof(SettingsIntegerControl), true, propertyChanged: OnDisplayChanged);

        private readonly Label _value;

        public SettingsIntegerControl()
        {
            Padding = new Thickness(16, 0, 8, 0);
            HeightRequest = 46;
            ColumnSpacing = 4;
            ColumnDefinitions.Add(new ColumnDefinition());
            // Columns: the header, then three 40-wide cells for minus, value and plus.
            ColumnDefinitions.Add(new ColumnDefinition { Width = 40 });
            ColumnDefinitions.Add(new ColumnDefinition { Width = 40 });
            ColumnDefinitions.Add(new ColumnDefinition { Width = 40 });

            var header = new Label { FontSize = FontSizes.BodyFontSize, VerticalOptions = LayoutOptions.Center };
            header.SetAppThemeColor(Label.TextColorProperty, Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark);
            header.SetBinding(Label.TextProperty, new Binding(nameof(Header), source: this));
            Children.Add(header);

            _value = new Label
            {
                FontSize = FontSizes.BodyFontSize,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center
            };
            _value.SetAppThemeColor(Label.TextColorProperty, Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark);
            SetColumn(_value, 2);
            Children.Add(_value);

            // MinusIcon must be in Application resources before the control is built. Clamping
            // happens only in these commands: a Value set by binding, or a later change of Minimum
            // or Maximum, is shown as it is. With Value 3 and Minimum 5, minus jumps to 5.
            Children.Add(CreateStepButton((ImageSource)Application.Current.Resources["MinusIcon"], 1, new Command(() => Value = System.Math.Max(Value - 1, Minimum))));
            Children.Add(CreateStepButton(Icons.PlusIcon, 3, new Command(() => Value = System.Math.Min(Value + 1, Maximum))));

            // propertyChanged does not fire for the default Value 0, so without this call the
            // label would start blank; with CanBeNull it starts as a dash.
            UpdateValueText();
        }

        public string Header
        {
            get => (string)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public int Value
        {
            get => (int)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public int Minimum
        {
            get => (int)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public int Maximum
        {
            get => (int)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        public bool CanBeNull
        {
            get => (bool)GetValue(CanBeNullProperty);
            set => SetValue(CanBeNullProperty, value);
        }

        private static ImageButton CreateStepButton(ImageSource icon, int column, Command command)
        {
            var button = new ImageButton
            {
                Source = icon,
                Command = command,
                Padding = 8,
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.Center
            };
            button.SetAppThemeColor(IconTintColorEffect.TintColorProperty, ColorsNew.PrimaryLight, ColorsNew.PrimaryDark);
            SetColumn(button, column);
            return button;
        }

        private static void OnDisplayChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((SettingsIntegerControl)bindable).UpdateValueText();
        }

        private void UpdateValueText()
        {
            // Only Value and CanBeNull affect this text, which is why only they have
            // propertyChanged.
            _value.Text = CanBeNull && Value == 0 ? "—" : Value.ToString();
        }
    }
}
