using System.Windows.Input;
using GallaNix.Resources;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;

namespace GallaNix.Infrastructure.Controls
{
    /// <summary>
    /// A menu row: Icon tinted with TintColor, then Text. A touch anywhere on the row runs
    /// Command.
    /// </summary>
    public class MenuControl : Grid
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(MenuControl));

        public static readonly BindableProperty IconProperty =
            BindableProperty.Create(nameof(Icon), typeof(ImageSource), typeof(MenuControl));

        public static readonly BindableProperty TintColorProperty =
            BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(MenuControl), Color.Default);

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(MenuControl));

        public MenuControl()
        {
            HeightRequest = 48;
            Padding = new Thickness(16, 0);
            ColumnSpacing = 16;
            // Columns: a fixed 24-wide icon column, then text taking the remaining width, then an
            // Auto column.
            ColumnDefinitions.Add(new ColumnDefinition { Width = 24 });
            ColumnDefinitions.Add(new ColumnDefinition());
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var icon = new Image { WidthRequest = 24, HeightRequest = 24, VerticalOptions = LayoutOptions.Center };
            // Icon and tint bind to this control rather than to BindingContext; TintColor starts
            // as Color.Default.
            icon.SetBinding(Image.SourceProperty, new Binding(nameof(Icon), source: this));
            icon.SetBinding(IconTintColorEffect.TintColorProperty, new Binding(nameof(TintColor), source: this));
            Children.Add(icon);

            var text = new Label { FontSize = FontSizes.BodyFontSize, VerticalOptions = LayoutOptions.Center };
            text.SetAppThemeColor(Label.TextColorProperty, Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark);
            text.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
            SetColumn(text, 1);
            Children.Add(text);

            // The whole row is the touch target, running Command on tap with no parameter passed.
            SetBinding(TouchEffect.CommandProperty, new Binding(nameof(Command), source: this));
            TouchEffect.SetNormalBackgroundColor(this, Color.Transparent);
            // Transparent at rest, so the ripple appears only while pressed; its colour follows
            // the app theme.
            this.SetAppThemeColor(TouchEffect.PressedBackgroundColorProperty, Colors.RippleColorLight, Colors.RippleColorDark);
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

        public Color TintColor
        {
            get => (Color)GetValue(TintColorProperty);
            set => SetValue(TintColorProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }
    }
}
