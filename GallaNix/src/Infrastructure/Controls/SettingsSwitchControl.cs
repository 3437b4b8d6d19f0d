using GallaNix.Infrastructure.Converters;
using GallaNix.Resources;
using Xamarin.Forms;

namespace GallaNix.Infrastructure.Controls
{
    /// <summary>
    /// A settings row: Text with an optional Detail line under it and a switch bound two-way to
    /// IsToggled.
    /// </summary>
    public sealed class SettingsSwitchControl : Grid
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(SettingsSwitchControl));

        public static readonly BindableProperty DetailProperty =
            BindableProperty.Create(nameof(Detail), typeof(string), typeof(SettingsSwitchControl));

        /// <summary>
        /// TwoWay by default, so a plain binding from a view model receives the switch's new state
        /// without naming a mode.
        /// </summary>
        public static readonly BindableProperty IsToggledProperty =
            BindableProperty.Create(nameof(IsToggled), typeof(bool), typeof(SettingsSwitchControl), false, BindingMode.TwoWay);

        public SettingsSwitchControl()
        {
            Padding = new Thickness(16, 8, 8, 8);
            RowSpacing = 2;
            MinimumHeightRequest = 46;
            // The first column takes the remaining width for the labels; the second is sized to
            // the switch.
            ColumnDefinitions.Add(new ColumnDefinition());
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var text = new Label { FontSize = FontSizes.BodyFontSize, VerticalOptions = LayoutOptions.Center };
            text.SetAppThemeColor(Label.TextColorProperty, Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark);
            text.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
            Children.Add(text);

            var detail = new Label { FontSize = FontSizes.MicroFontSize };
            detail.SetAppThemeColor(Label.TextColorProperty, Colors.SecondaryTextColorLight, Colors.SecondaryTextColorDark);
            detail.SetBinding(Label.TextProperty, new Binding(nameof(Detail), source: this));
            // Detail also drives the line's visibility through the converter, so the row's layout
            // follows whether a detail is given.
            detail.SetBinding(IsVisibleProperty, new Binding(nameof(Detail), source: this, converter: new ToVisibilityConverter()));
            SetRow(detail, 1);
            Children.Add(detail);

            var toggle = new Switch { VerticalOptions = LayoutOptions.Center };
            toggle.SetAppThemeColor(Switch.OnColorProperty, ColorsNew.PrimaryLight, ColorsNew.PrimaryDark);
            // The explicit TwoWay lets a user's flip reach IsToggled and, through that property's
            // own TwoWay default, the outer source.
            toggle.SetBinding(Switch.IsToggledProperty, new Binding(nameof(IsToggled), BindingMode.TwoWay, source: this));
            SetColumn(toggle, 1);
            // Spanning both rows keeps the switch centred beside the labels whether or not the
            // detail line shows.
            SetRowSpan(toggle, 2);
            Children.Add(toggle);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public string Detail
        {
            get => (string)GetValue(DetailProperty);
            set => SetValue(DetailProperty, value);
        }

        public bool IsToggled
        {
            get => (bool)GetValue(IsToggledProperty);
            set => SetValue(IsToggledProperty, value);
        }
    }
}
