using GallaNix.Resources;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using AppleSpecific = Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace GallaNix.Infrastructure.Helpers
{
    public static class ContentPageExtensions
    {
        public static void CreateBackButton(this ContentPage contentPage)
        {
            var button = new BackButtonBehavior();
            // One-time binding reads the page's CloseCommand once, so a later replacement of the
            // command is not seen.
            button.SetBinding(BackButtonBehavior.CommandProperty,
                new Binding("CloseCommand", BindingMode.OneTime));
            button.IconOverride = Icons.PrevDayIcon;
            Shell.SetBackButtonBehavior(contentPage, button);
        }

        public static void CreateCloseToolbarButton(this ContentPage contentPage)
        {
            // Priority 1 orders this item after toolbar items with lower priority.
            ToolbarItem? closeIcon = new ToolbarItem
            {
                IconImageSource = Icons.CloseIcon,
                Priority = 1
            };


            // Binds to CloseCommand on the page's binding context, which must expose it.
            closeIcon.SetBinding(MenuItem.CommandProperty, new Binding("CloseCommand"));
            contentPage.ToolbarItems
                .Add(closeIcon);
        }
    }
}
