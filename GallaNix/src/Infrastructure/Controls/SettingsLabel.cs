/*
 * A label styled for settings rows: the constructor fixes height, font size, vertical centring,
 * padding and single-line text, then applies platform-specific casing or weight plus theme-aware
 * text colours.
 */
using GallaNix.Resources;
using XamarinForms.Core.Helpers;
using Xamarin.Forms;

namespace GallaNix.Infrastructure.Controls
{
    public sealed class SettingsLabel : Label
    {
        public SettingsLabel()
        {
            // DeviceHelper.OnPlatform chooses 32 or 36 by platform, in the same order as the two
            // callbacks below.
            HeightRequest = DeviceHelper.OnPlatform(32, 36);
            FontSize = FontSizes.BodyFontSize;
            VerticalOptions = LayoutOptions.Center;
            VerticalTextAlignment = TextAlignment.Center;
            Padding = new Thickness(16, 0, 8, 0);
            LineBreakMode = LineBreakMode.NoWrap;
            // One branch uppercases the text in secondary colours, the other bolds it in primary
            // colours; both set separate light and dark theme values.
            DeviceHelper.OnPlatform(
                () =>
                {
                    TextTransform = TextTransform.Uppercase;
                    this.SetAppThemeColor(TextColorProperty, Colors.SecondaryTextColorLight, Colors.SecondaryTextColorDark);
                },
                () =>
                {
                    FontAttributes = FontAttributes.Bold;
                    this.SetAppThemeColor(TextColorProperty, ColorsNew.PrimaryLight, ColorsNew.PrimaryDark);
                });
        }
    }
}
