using Xamarin.Forms;
using XamarinForms.Core.Infrastructure.Navigation;
using XamarinForms.Core.ViewModels;

namespace XamarinForms.Core.Views
{
    /// <summary>
    /// A content page that tells its ViewModelBase binding context when it appears (with the
    /// navigation parameters queued for this page type) and when it disappears.
    /// </summary>
    public class ShellContentPage : ContentPage
    {
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (BindingContext is ViewModelBase viewModel)
            {
                await viewModel.OnAppearingAsync(NavigationHelper.TakeParameters(GetType()));
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            (BindingContext as ViewModelBase)?.OnDisappearing();
        }
    }
}
