using GallaNix.Resources;
using Xamarin.Core.Infrastructure.Container;
using Xamarin.Forms;
using XamarinForms.Core.PlatformServices;

namespace GallaNix.Infrastructure.Helpers
{
    /// <summary>
    /// Shared styling for bottom sheets so that every sheet gets the same padding, rounded top and
    /// theme colours.
    /// </summary>
    public static class DialogHelper
    {
        public static void SetBottomSheetAppearance(Grid grdContainer, BoxView bxBackground)
        {
            // The background's negative margin cancels the container padding, so it fills the
            // padded area behind the content.
            grdContainer.Padding = new Thickness(0, 8, 0, 16);
            bxBackground.Margin = new Thickness(0, -8, 0, -16);

            bxBackground.CornerRadius = new CornerRadius(10, 10, 0, 0);
            bxBackground.SetAppThemeColor(BoxView.ColorProperty, ColorsNew.BottomSheetBackgroundLight,
                ColorsNew.BottomSheetBackgroundDark);

            // On iOS devices with a safe area the bottom inset grows from 16 to 40, and the margin
            // changes with it to keep the background reaching the screen edge.
            if (Device.RuntimePlatform == Device.iOS &&
                Xamarin.Forms.DependencyService.Get<IExtendedDevicePlatformService>().IsDeviceWithSafeArea)
            {
                grdContainer.Padding = new Thickness(0, 8, 0, 40);
                bxBackground.Margin = new Thickness(0, -8, 0, -40);
            }
        }

        /// <summary>
        /// Same as SetBottomSheetAppearance except the dark theme uses the content sheet colour.
        /// </summary>
        public static void SetContentBottomSheetAppearance(Grid grdContainer, BoxView bxBackground)
        {
            grdContainer.Padding = new Thickness(0, 8, 0, 16);
            bxBackground.Margin = new Thickness(0, -8, 0, -16);

            bxBackground.CornerRadius = new CornerRadius(10, 10, 0, 0);
            bxBackground.SetAppThemeColor(BoxView.ColorProperty, ColorsNew.BottomSheetBackgroundLight,
                ColorsNew.ContentBottomSheetBackgroundDark);

            if (Device.RuntimePlatform == Device.iOS &&
                Xamarin.Forms.DependencyService.Get<IExtendedDevicePlatformService>().IsDeviceWithSafeArea)
            {
                grdContainer.Padding = new Thickness(0, 8, 0, 40);
                bxBackground.Margin = new Thickness(0, -8, 0, -40);
            }
        }
    }
}
