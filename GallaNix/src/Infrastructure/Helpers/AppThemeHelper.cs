using GallaNix.Models.Enums;
using GallaNix.Resources;

namespace GallaNix.Infrastructure.Helpers
{
    public static class AppThemeHelper
    {
        /// <summary>
        /// An enum value not handled below returns an empty string.
        /// </summary>
        public static string GetThemeTitle(ThemeEnum theme)
        {
            var themeStringValue = "";
            switch (theme)
            {
                case ThemeEnum.Light:
                    themeStringValue = LocalizedResources.Theme_LightShort;
                    break;
                case ThemeEnum.Dark:
                    themeStringValue = LocalizedResources.Theme_DarkShort;
                    break;
                case ThemeEnum.Manual:
                    themeStringValue = LocalizedResources.Theme_ManualShort;
                    break;
                case ThemeEnum.Auto:
                    themeStringValue = LocalizedResources.Theme_SystemShort;
                    break;
            }

            return themeStringValue;
        }
    }
}
