using GallaNix.Resources;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;

namespace GallaNix.Infrastructure.Controls
{
    /// <summary>
    /// A MenuControl with a disclosure arrow at the end, for rows that open another page.
    /// </summary>
    public sealed class MenuControlDisclosure : MenuControl
    {
        public MenuControlDisclosure()
        {
            var disclosure = new Image { Source = Icons.DisclosureIcon, WidthRequest = 24, HeightRequest = 24, VerticalOptions = LayoutOptions.Center };
            disclosure.SetAppThemeColor(IconTintColorEffect.TintColorProperty, Colors.SecondaryTextColorLight, Colors.SecondaryTextColorDark);
            SetColumn(disclosure, 2);
            Children.Add(disclosure);
        }
    }
}
