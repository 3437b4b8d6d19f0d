using System.Windows.Input;
using GallaNix.Resources;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;

namespace GallaNix.Infrastructure.Controls
{
    /// <summary>
    /// A selectable settings row: Text, a check mark while IsSelected and a separator unless
    /// IsLast. A tap runs Command with CommandParameter; the command does the selecting.
    /// </summary>
    public sealed class SettingsSelectableView : Grid
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(SettingsSelectableView));

        /// <summary>
        /// TwoWay, yet the control never writes IsSelected itself; the tap only runs Command, which
        /// has to change the selection.
        /// </summary>
        public static readonly BindableProperty IsSelectedProperty =
            BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(SettingsSelectableView), false, BindingMode.TwoWay);

        public static readonly BindableProperty IsLastProperty =
            BindableProperty.Create(nameof(IsLast), typeof(bool), typeof(SettingsSelectableView));

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(SettingsSelectableView));

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(SettingsSelectableView));

        public SettingsSelectableView()
        {
            // RowSpacing 0 with the Auto row 1 means a hidden separator leaves no gap under the
            // 46-high content row.
            RowSpacing = 0;
            ColumnDefinitions.Add(new ColumnDefinition());
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            RowDefinitions.Add(new RowDefinition { Height = 46 });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var text = new Label { FontSize = FontSizes.BodyFontSize, Margin = new Thickness(16, 0, 0, 0), VerticalOptions = LayoutOptions.Center };
            text.SetAppThemeColor(Label.TextColorProperty, Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark);
            text.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
            Children.Add(text);

            var checkMark = new Image { Source = Icons.CheckMarkIcon, Margin = new Thickness(0, 0, 16, 0), WidthRequest = 24, HeightRequest = 24, VerticalOptions = LayoutOptions.Center };
            checkMark.SetAppThemeColor(IconTintColorEffect.TintColorProperty, ColorsNew.PrimaryLight, ColorsNew.PrimaryDark);
            checkMark.SetBinding(IsVisibleProperty, new Binding(nameof(IsSelected), source: this));
            SetColumn(checkMark, 1);
            Children.Add(checkMark);

            // SettingsSeparatorStyle must be in Application resources before the view is built,
            // and the cast fails on anything but a Style.
            var separator = new BoxView { Style = (Style)Application.Current.Resources["SettingsSeparatorStyle"] };
            // Inverted, so the separator shows on every row except the one marked IsLast.
            separator.SetBinding(IsVisibleProperty, new Binding(nameof(IsLast), source: this, converter: new Converters.BoolInvertedConverter()));
            SetRow(separator, 1);
            SetColumnSpan(separator, 2);
            Children.Add(separator);

            // The whole row is the touch target; Command and CommandParameter come from this
            // view's own properties.
            SetBinding(TouchEffect.CommandProperty, new Binding(nameof(Command), source: this));
            SetBinding(TouchEffect.CommandParameterProperty, new Binding(nameof(CommandParameter), source: this));
            // Transparent at rest, so only the pressed ripple is visible.
            TouchEffect.SetNormalBackgroundColor(this, Color.Transparent);
            this.SetAppThemeColor(TouchEffect.PressedBackgroundColorProperty, Colors.RippleColorLight, Colors.RippleColorDark);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        public bool IsLast
        {
            get => (bool)GetValue(IsLastProperty);
            set => SetValue(IsLastProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }
    }
}
