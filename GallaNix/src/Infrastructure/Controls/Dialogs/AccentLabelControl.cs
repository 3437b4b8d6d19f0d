/*
 * Builds a bold, vertically centred label in the accent colour that acts as a tappable button
 * through TouchEffect, with platform-specific press feedback. Binding Command forwards the command
 * to the touch effect, so a tap runs it.
 */
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using GallaNix.Resources;
using System.Windows.Input;

namespace GallaNix.Infrastructure.Controls.Dialogs
{
    public sealed class AccentLabelControl : Label
    {
        public AccentLabelControl()
        {
            FontAttributes = FontAttributes.Bold;
            VerticalOptions = LayoutOptions.Center;
            FontSize = FontSizes.BodyFontSize;

            // Android gets a native ripple in the theme's ripple colour, pulsing once per touch.
            // Other platforms instead tint the background while pressed.
            if(Device.RuntimePlatform == Device.Android)
            {
                TouchEffect.SetNativeAnimation(this, true);
                TouchEffect.SetPulseCount(this, 1);
                this.SetAppThemeColor(TouchEffect.NativeAnimationColorProperty, Colors.RippleColorLight, Colors.RippleColorDark);
            }
            else
            {
                this.SetAppThemeColor(TouchEffect.PressedBackgroundColorProperty, Colors.RippleColorLight, Colors.RippleColorDark);

            }

            // A transparent resting background means colour appears only during a press.
            TouchEffect.SetNormalBackgroundColor(this, Color.Transparent);
            this.SetAppThemeColor(Label.TextColorProperty, ColorsNew.AccentLight, ColorsNew.AccentDark);

        }

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            nameof(Command),
            typeof(ICommand),
            typeof(AccentLabelControl),
            null,
            BindingMode.OneWay,
            null,
            OnCommandChanged);

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        /// <summary>
        /// Runs on every change of Command. A null value, or one that is not an ICommand, passes
        /// null to TouchEffect.
        /// </summary>
        private static void OnCommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            TouchEffect.SetCommand((AccentLabelControl)bindable, newValue as ICommand);
        }

    }


}
