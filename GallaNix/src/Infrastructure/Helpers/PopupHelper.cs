using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GallaNix.Infrastructure.Controls.Dialogs;
using GallaNix.Infrastructure.Controls.Dialogs.BottomSheets;
using GallaNix.Resources;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Core.Helpers;
using Xamarin.Forms;
using XamarinForms.Core.Controls.BottomSheets.Models;

namespace GallaNix.Infrastructure.Helpers
{
    public static class PopupHelper
    {
        /// <summary>
        /// Closes every open popup with animation; the stack is checked first so nothing is called
        /// when it is empty.
        /// </summary>
        public static async Task ClosePopupsAsync()
        {
            if (PopupNavigation.Instance.PopupStack.Any())
            {
                await PopupNavigation.Instance.PopAllAsync(true);
            }
        }

        public static async Task ShowBottomSheetAsync(
            IReadOnlyCollection<BottomSheetItemBase> items,
            string title = "")
        {
            // Any popup already shown is closed first, so only one popup is on screen at a time.
            await ClosePopupsAsync();

            // Marks the first and last items so the sheet can style its edges; this runs before
            // the dialog is built from the items.
            UiListHelper.SetFirstAndLast(items);

            PopupPage popup;
            // iOS and other platforms use separate dialog classes with the same items and title.
            if (Device.RuntimePlatform == Device.iOS)
            {
                popup = new BottomSheetDialogIos(items, title);
            }
            else
            {
                popup = new BottomSheetDialogDroid(items, title);
            }

            await PopupNavigation.Instance.PushAsync(popup);
        }

        /// <summary>
        /// Shows an error message; a null or empty title is replaced with the localized default
        /// error title.
        /// </summary>
        public static async Task ShowErrorAsync(string message, string title = "")
        {
            await ClosePopupsAsync();

            var popupTitle = title;
            if (string.IsNullOrEmpty(popupTitle))
            {
                popupTitle = LocalizedResources.Error;
            }

            var popup = new MessageDialog(
                DialogType.Error,
                popupTitle,
                message);

            await PopupNavigation.Instance.PushAsync(popup);
        }

        /// <summary>
        /// Same as ShowErrorAsync, but with the success type and the default success title.
        /// </summary>
        public static async Task ShowSuccessAsync(string message, string title = "")
        {
            await ClosePopupsAsync();

            var popupTitle = title;
            if (string.IsNullOrEmpty(popupTitle))
            {
                popupTitle = LocalizedResources.Common_Success;
            }

            var popup = new MessageDialog(
                DialogType.Success,
                popupTitle,
                message);

            await PopupNavigation.Instance.PushAsync(popup);
        }

        /// <summary>
        /// Same as ShowErrorAsync, but with the warning type and the default warning title.
        /// </summary>
        public static async Task ShowWarningAsync(string message, string title = "")
        {
            await ClosePopupsAsync();

            var popupTitle = title;
            if (string.IsNullOrEmpty(popupTitle))
            {
                popupTitle = LocalizedResources.Warning;
            }

            var popup = new MessageDialog(
                DialogType.Warning,
                popupTitle,
                message);

            await PopupNavigation.Instance.PushAsync(popup);
        }
    }
}
