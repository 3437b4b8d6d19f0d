using Xamarin.Forms;

namespace XamarinForms.Core.Controls
{
    /// <summary>
    /// Place of an ad banner; the platform renderer draws the banner for AdUnitId and sets the
    /// height. The background follows the app theme.
    /// </summary>
    public class AdvBanner : View
    {
        public AdvBanner(string adUnitId, Color lightBackgroundColor, Color darkBackgroundColor)
        {
            AdUnitId = adUnitId;
            this.SetAppThemeColor(BackgroundColorProperty, lightBackgroundColor, darkBackgroundColor);
        }

        public string AdUnitId { get; }
    }
}
