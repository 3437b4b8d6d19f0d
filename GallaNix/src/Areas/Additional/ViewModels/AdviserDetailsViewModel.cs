/*
 * Shows one adviser's details and offers a bottom sheet of contact links. The adviser arrives as a
 * navigation parameter under AdviserKey. On appearing, the title, image and description are copied
 * from it the first time, and again whenever a NeedRefreshData parameter is present. The sheet's
 * Instagram entry closes popups, opens the adviser's URL with the OS launcher and records an
 * analytics event. InputTransparent serves as a busy flag against overlapping taps.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using GallaNix.Areas.Additional.ViewModels.Items;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Resources;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Core.Infrastructure.Container;
using Xamarin.Core.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;
using XamarinForms.Core.Controls.BottomSheets.Models;
using XamarinForms.Core.ViewModels;

namespace GallaNix.Areas.Additional.ViewModels
{
    public sealed class AdviserDetailsViewModel : ViewModelBase
    {
        /// <summary>
        /// The adviser last received through navigation. It is kept across appearances, so a
        /// refresh with no new parameter reuses it.
        /// </summary>
        private AdviserItemViewModel _item;

        private readonly IAnalyticsService _analytics;

        /// <summary>
        /// Navigation parameter key shared with AdvisersViewModel, which stores the tapped item
        /// under it before navigating here.
        /// </summary>
        public const string AdviserKey = "adviser";

        private string _pageTitle;
        private FileImageSource _image;
        private string _description;

        public override Task OnAppearingAsync(IDictionary<string, object> navigationParameters)
        {
            if (navigationParameters.ContainsKey(AdviserKey))
            {
                _item = (AdviserItemViewModel)navigationParameters[AdviserKey];
            }

            // This block reads _item, so the first appearance, or an earlier one, must have
            // supplied the adviser under AdviserKey.
            if (navigationParameters.ContainsKey("NeedRefreshData") || !IsInitCompleted)
            {
                PageTitle = _item.Name;
                Image = _item.ImageUri;
                Description = _item.Description;

                IsInitCompleted = true;
            }

            return base.OnAppearingAsync(navigationParameters);
        }

        public AdviserDetailsViewModel()
        {
            // Resolved from the app's service container at construction, so IAnalyticsService must
            // be registered before this view model is created.
            _analytics = FastContainer.Resolve<IAnalyticsService>();
        }

        public ICommand OpenLinkPageCommand
        {
            get { return new AsyncCommand(OnOpenLinkPage); }
        }

        private ICommand GoToInstagram
        {
            get { return new AsyncCommand<string>(OnGoToInstagram); }
        }

        private async Task OnOpenLinkPage()
        {
            await PopupHelper.ShowBottomSheetAsync(
                new List<BottomSheetItemBase>
                {
                        new BottomSheetItemWithIcon(
                            Icons.InstagramIcon,
                            "Instagram")
                        {
                            // The adviser's Instagram URL is passed as the command parameter,
                            // which is how OnGoToInstagram receives its url argument.
                            Command = GoToInstagram,
                            CommandParameter = _item.Instagram
                        },
                }, _item.Name
            );
        }

        private async Task OnGoToInstagram(string url)
        {
            // Popups close before the busy check, so the sheet is dismissed even when a launch is
            // already in progress.
            await PopupHelper.ClosePopupsAsync();

            if (InputTransparent)
            {
                return;
            }

            // Set before the launch and cleared only after the event is tracked, so a second tap
            // in between returns early.
            InputTransparent = true;

            await Launcher.OpenAsync(url);

            // Records which contact was opened, with the URI under the "uri" key.
            _analytics.TrackEvent(AnalyticEvents.OpenAdviserContactKey, new Dictionary<string, string>
            {
                { "uri", url }
            });

            InputTransparent = false;
        }

        public string PageTitle
        {
            get
            {
                return _pageTitle;
            }
            private set
            {
                SetProperty(ref _pageTitle, value);
            }
        }

        public FileImageSource Image
        {
            get
            {
                return _image;
            }
            private set
            {
                SetProperty(ref _image, value);
            }
        }

        public string Description
        {
            get
            {
                return _description;
            }
            private set
            {
                SetProperty(ref _description, value);
            }
        }
    }
}
