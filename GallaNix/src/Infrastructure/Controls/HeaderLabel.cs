/*
 * Header-styled label that shows single-line, body-size uppercase text. Its color follows the
 * app's light or dark theme.
 */
using Xamarin.Forms;
using GallaNix.Resources;

namespace GallaNix.Infrastructure.Controls
{
  public sealed class HeaderLabel : Label
  {
    public HeaderLabel()
    {
      this.FontSize = FontSizes.BodyFontSize;
      this.LineBreakMode = LineBreakMode.NoWrap;
      this.TextTransform = TextTransform.Uppercase;
      // The registered colors switch automatically whenever the app theme changes.
      this.SetAppThemeColor(
        Label.TextColorProperty,
        Colors.PrimaryTextColorLight,
        Colors.PrimaryTextColorDark);
    }
  }
}
