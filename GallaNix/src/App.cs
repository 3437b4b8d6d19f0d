/*
 * Starts the application and, when it starts, picks the culture for localized resources from the
 * stored language setting.
 */
using GallaNix.Areas;
using GallaNix.Bases.Helpers;
using GallaNix.Resources;
using Xamarin.Forms;

namespace GallaNix
{
    public partial class App : Application
    {
        public App() => InitializeComponent();

        protected override void OnStart()
        {
            base.OnStart();
            var cultureCode = SettingsManager.LanguageCode;
            // A null or empty stored code falls back to the default supported language; otherwise
            // a specific culture is built from the stored code.
            LocalizedResources.Culture = string.IsNullOrEmpty(cultureCode)
                ? SupportLanguages.Default.CultureInfo
                : System.Globalization.CultureInfo.CreateSpecificCulture(cultureCode);
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
