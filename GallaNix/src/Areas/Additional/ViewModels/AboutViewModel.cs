/*
 * Backs the about screen with commands that open the store review page, compose a feedback email,
 * and launch fixed community links, plus a localized version label. The email is prefilled with
 * app and device details. Every command getter builds a new command bound to a private handler.
 * The handlers share no state.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using XamarinForms.Core.Helpers;
using XamarinForms.Core.ViewModels;

namespace GallaNix.Areas.Additional.ViewModels
{
    public sealed class AboutViewModel : ViewModelBase
    {
        public ICommand RateCommand
        {
            get { return new Command(OnRate); }
        }

        public ICommand FeedbackCommand
        {
            get { return new AsyncCommand(OnFeedback); }
        }

        public ICommand GoToVkCommand
        {
            get { return new AsyncCommand(OnGoToVk); }
        }

        public ICommand GoToViberCommand
        {
            get { return new AsyncCommand(OnGoToViber); }
        }

        public ICommand GoToTelegramCommand
        {
            get { return new AsyncCommand(OnGoToTelegram); }
        }

        public ICommand GoToFacebookCommand
        {
            get { return new AsyncCommand(OnGoToFacebook); }
        }

        private void OnRate()
        {
            // Opens the store review page for the app identified by AppIds.AppId. The call is
            // synchronous, so RateCommand wraps it in a plain Command instead of an AsyncCommand.
            Plugin.StoreReview.CrossStoreReview.Current.OpenStoreReviewPage(AppIds.AppId);
        }

        private async Task OnFeedback()
        {            
            // The subject is a platform-specific prefix followed by the current UTC time. The time
            // format gives a two-digit day, a two-digit month and a four-digit year separated by
            // dots, then the 24-hour time to the minute.
            string subject = DeviceHelper.OnPlatform("BabySleepTracker_iOS_",
                "BabySleepTracker_Droid_") + DateTime.UtcNow.ToString("dd.MM.yyyy HH:mm");

            // The body starts with two empty lines, then the diagnostic block. That block puts the
            // app version, the manufacturer and model, and the platform and OS version each on its
            // own line.
            string data = Environment.NewLine +
                          Environment.NewLine +
                          "Application version: " +
                          AppInfo.Version +
                          Environment.NewLine +
                          DeviceInfo.Manufacturer +
                          " " +
                          DeviceInfo.Model +
                          Environment.NewLine +
                          DeviceInfo.Platform +
                          " " +
                          DeviceInfo.VersionString;

            string to = "feedback@mail.example";

            // Any failure to open the mail composer is sent to Crashlytics and not shown to the
            // user, so the command just finishes. This includes devices without email support.
            try
            {
                await Email.ComposeAsync(new EmailMessage
                {
                    Subject = subject,
                    Body = data,
                    To = new List<string> { to }
                });
            }
            catch (FeatureNotSupportedException e)
            {
                Crashlytics.TrackError(e);
            }
            catch (Exception e)
            {
                Crashlytics.TrackError(e);
            }
        }

        /// <summary>
        /// Each link handler passes a fixed absolute URI to the OS launcher, which chooses the
        /// browser or installed app that opens it.
        /// </summary>
        private async Task OnGoToVk()
        {
            await Launcher.OpenAsync(new Uri("https://vk.com/public000000000", UriKind.Absolute));
        }

        private async Task OnGoToViber()
        {
            await Launcher.OpenAsync(new Uri ("https://invite.viber.com/?g2=EXAMPLE_GROUP&lang=ru", UriKind.Absolute));
        }

        private async Task OnGoToTelegram()
        {
            await Launcher.OpenAsync(new Uri("https://t.me/joinchat/EXAMPLE_GROUP", UriKind.Absolute));
        }

        private async Task OnGoToFacebook()
        {
            await Launcher.OpenAsync(new Uri("https://www.facebook.com/groups/000000000000000", UriKind.Absolute));
        }

        public string AppVersion
        {
            get
            {
                // Joins the localized version label and the version string that VersionTracking
                // records for the running build, separated by a space.
                return $"{Resources.LocalizedResources.AboutPage_Version} {VersionTracking.CurrentVersion}";
            }
        }
    }
}
