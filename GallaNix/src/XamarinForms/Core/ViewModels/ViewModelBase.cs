using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Core.Infrastructure.Container;
using Xamarin.Core.Interfaces;
using Xamarin.Core.Models;
using Xamarin.Forms;
using XamarinForms.Core.Extensions;

namespace XamarinForms.Core.ViewModels
{
    /// <summary>
    /// Base of page view models: lifecycle calls from ShellContentPage, busy flags, dialogs and
    /// closing.
    /// </summary>
    public abstract class ViewModelBase : NotifyObject
    {
        private bool _inputTransparent;
        private bool _isAnimationVisible;

        protected ViewModelBase()
        {
            CloseCommand = new Command(OnClose);
        }

        /// <summary>
        /// Called when the page appears; the parameters are never null.
        /// </summary>
        public virtual Task OnAppearingAsync(IDictionary<string, object> navigationParameters)
        {
            return Task.CompletedTask;
        }

        public virtual void OnDisappearing()
        {
        }

        /// <summary>
        /// Bound to the page's InputTransparent; view models also use it as a re-entry guard.
        /// </summary>
        public bool InputTransparent
        {
            get => _inputTransparent;
            set => SetProperty(ref _inputTransparent, value);
        }

        public bool IsInitCompleted { get; set; }

        public bool IsAnimationVisible
        {
            get => _isAnimationVisible;
            set => SetProperty(ref _isAnimationVisible, value);
        }

        public ICommand CloseCommand { get; }

        protected ICrashlytics Crashlytics => FastContainer.TryResolve<ICrashlytics>();

        protected void ShowAnimation(bool isVisible = true)
        {
            IsAnimationVisible = isVisible;
        }

        protected void HideAnimation()
        {
            IsAnimationVisible = false;
        }

        protected Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            return Application.Current.MainPage.DisplayAlert(title, message, accept, cancel);
        }

        protected Task DisplayAlert(string title, string message, string cancel)
        {
            return Application.Current.MainPage.DisplayAlert(title, message, cancel);
        }

        protected Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons)
        {
            return Application.Current.MainPage.DisplayActionSheet(title, cancel, destruction, buttons);
        }

        /// <summary>
        /// Runs CloseCommand; by default goes back in the Shell.
        /// </summary>
        protected virtual async void OnClose()
        {
            if (Shell.Current != null)
            {
                await Shell.Current.GoBack();
            }
        }
    }
}
