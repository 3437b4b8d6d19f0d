using System.Windows.Input;
using GallaNix.Resources;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using XamarinForms.Core.Helpers;

namespace GallaNix.Infrastructure.Controls
{
    /// <summary>
    /// A flat navigation row: FlatButtonWithDetailControl without the detail. A touch anywhere on
    /// the row runs Command.
    /// </summary>
    public sealed class FlatButtonControl : Grid
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(FlatButtonControl));

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(FlatButtonControl));

        public FlatButtonControl()
        {
            // One of two heights, chosen per platform by DeviceHelper.OnPlatform.
            HeightRequest = DeviceHelper.OnPlatform(42, 46);
            Padding = new Thickness(16, 0, 8, 0);

            var text = new Label { VerticalOptions = LayoutOptions.Center };
            text.SetAppThemeColor(Label.TextColorProperty, Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark);
            // Bindings use this control as source, so Text and Command work whatever the
            // BindingContext is.
            text.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
            Children.Add(text);

            // The whole row is the touch target. Color.Transparent at rest leaves only the pressed
            // ripple visible.
            SetBinding(TouchEffect.CommandProperty, new Binding(nameof(Command), source: this));
            TouchEffect.SetNormalBackgroundColor(this, Color.Transparent);
            this.SetAppThemeColor(TouchEffect.PressedBackgroundColorProperty, Colors.RippleColorLight, Colors.RippleColorDark);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }
    }
}
