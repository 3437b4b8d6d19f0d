/*
 * Code-behind page whose constructor only loads its XAML-declared layout.
 */
using GallaNix.Areas.Onboarding.ViewModels;
using XamarinForms.Core.Views;

namespace GallaNix.Areas.Onboarding.Views
{
    public partial class OnboardingPage : ShellContentPage
    {
        public OnboardingPage()
        {
            // Creates the XAML-declared elements, so named controls exist only after this call.
            InitializeComponent();
        }
    }
}
