using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Android.App;
using Android.Content;
using GallaNix.Areas.Additional.ViewModels;
using GallaNix.Areas.Additional.ViewModels.Items;
using GallaNix.Areas.Notifications.ViewModels;
using GallaNix.Areas.Notifications.Views.Dialogs;
using GallaNix.Areas.TimeCalc.Controls;
using GallaNix.Areas.TimeCalc.ViewModels;
using GallaNix.DAL.Models.Children;
using GallaNix.DAL.Repositories;
using GallaNix.Infrastructure.Controls;
using GallaNix.Infrastructure.Settings;
using GallaNix.Resources;
using Plugin.LocalNotification;
using Plugin.StoreReview;
using Rg.Plugins.Popup.Services;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Core.Infrastructure.Container;
using Xamarin.Essentials.StandIn;
using Xamarin.Forms;
using XamarinForms.Core.Controls;
using XamarinForms.Core.Controls.BottomSheets.Models;
using Xunit;

namespace GallaNix.Tests
{
    /// <summary>Reminders, the time calculator, about and advisers.</summary>
    public class RemindersAndExtrasTests
    {
        /// <summary>
        /// Schedules a 90-minute sleep reminder, checks the pending request, the row text and the
        /// channel, then cancels all reminders and checks that the closed page can be garbage
        /// collected.
        /// </summary>
        [Fact]
        public void SleepReminderInOneAndAHalfHoursIsListedWithTheTimeLeftAndCancelAllEmptiesTheList()
        {
            var list = OpenReminders();

            // The time is captured before scheduling, so the notify time is bounded by before+90
            // and now+90, which absorbs however long the add took.
            var before = DateTime.Now;
            AddSleepReminder(list, TimeSpan.FromMinutes(90));

            var item = list.Notifications.Single();
            var request = NotificationCenter.Current.GetPendingNotificationList().Result.Single();
            Assert.InRange(request.Schedule.NotifyTime.Value, before.AddMinutes(90), DateTime.Now.AddMinutes(90));
            // The row may read 29 minutes if a minute boundary passes between scheduling and
            // reading the row.
            Assert.Contains(item.RestOfTime, new[] { "1 hour 30 minutes", "1 hour 29 minutes" });
            Assert.Equal(LocalizedResources.Notifications_SleepMessage, item.Description);
            var manager = (NotificationManager)Android.App.Application.Context.GetSystemService(Context.NotificationService);
            // The Android channel id on the request must be registered with the system
            // notification manager.
            Assert.NotNull(manager.GetNotificationChannel(request.Android.ChannelId));

            // Queues the answer for the confirmation alert that cancel-all shows; it must be
            // queued before the command runs.
            Android.StandIn.FormsHost.AlertAnswers.Enqueue(true);
            Run(list.CancelAllNotificationsCommand);
            Assert.Empty(list.Notifications);

            // Once closed, the list page is let go: its banner's handlers no longer hold it.
            var page = new Func<WeakReference>(() => new WeakReference(AppHost.CurrentPage))();
            AppHost.Wait(Shell.Current.GoToAsync(".."));
            // Collect, run finalizers, then collect again, so objects released by finalizers are
            // also reclaimed before IsAlive is read.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            Assert.False(page.IsAlive);
        }

        [Fact]
        public void TheEditorOpensAtAnHourThenAtTheLastUsedIntervalAndCancelFromARowRemovesOnlyThatReminder()
        {
            var list = OpenReminders();
            // Opens the editor, checks that the interval picker's label shows the offered
            // interval, saves it unchanged, and waits up to 6000 ms for one more row.
            void SaveAsOffered(string interval)
            {
                var count = list.Notifications.Count;
                Run(list.AddNotificationCommand);
                var dialog = PopupNavigation.Instance.PopupStack.OfType<NotificationEditorDialogView>().Single();
                // The first TimePickerControl in the dialog's logical tree is taken to be the
                // interval picker.
                var intervalPicker = Tree(dialog).OfType<TimePickerControl>().First();
                Assert.Equal(interval, ((Label)intervalPicker.ContentView).FormattedText.ToString());
                Run(((NotificationEditorDialogViewModel)dialog.BindingContext).SaveCommand);
                Assert.True(AppHost.Until(() => list.Notifications.Count == count + 1, 6000));
            }

            SaveAsOffered("01:00");
            AddSleepReminder(list, TimeSpan.FromMinutes(90));
            // After the 90-minute reminder, the editor offers that interval instead of 01:00.
            SaveAsOffered("01:30");

            var first = list.Notifications.First();
            // The row's command takes the row itself as its parameter and opens a bottom sheet,
            // whose first item is tapped next.
            first.Command.Execute(first);
            AppHost.Settle();
            TapSheetItem();
            // Three reminders exist at this point, so two are left after one removal. The wait's
            // result is not checked; the next assertion confirms which reminder was removed.
            AppHost.Until(() => list.Notifications.Count == 2, 6000);
            Assert.DoesNotContain(list.Notifications, x => x.NotificationId == first.NotificationId);
        }

        [Fact]
        public void AWakeReminderByDateIsScheduledForThatDayAndTime()
        {
            var list = OpenReminders();
            Run(list.AddNotificationCommand);
            var editor = (NotificationEditorDialogViewModel)PopupNavigation.Instance.PopupStack.OfType<NotificationEditorDialogView>().Single().BindingContext;
            // Switches the editor from a sleep reminder by interval to a wake reminder by date,
            // tomorrow at 10:15:30.
            editor.ForSleep = false;
            editor.IsInterval = false;
            editor.Date = DateTime.Today.AddDays(1);
            editor.Time = new TimeSpan(10, 15, 30);
            Run(editor.SaveCommand);
            AppHost.Until(() => list.Notifications.Count == 1, 6000);

            // AddHours(10.25) is 10:15:00, so the assertion expects the 30 seconds to be dropped
            // from the scheduled time.
            Assert.Equal(DateTime.Today.AddDays(1).AddHours(10.25), NotificationCenter.Current.GetPendingNotificationList().Result.Single().Schedule.NotifyTime);
            Assert.Equal($"10:15, {DateTime.Today.AddDays(1):dd MMM}", list.Notifications.Single().DateString);
            Assert.Equal(LocalizedResources.Notifications_WakeMessage, list.Notifications.Single().Description);
        }

        [Fact]
        public void TimeCalculatorGivesPeriodEndDateAndSumAndReopensInTheLastMode()
        {
            StartWithChild();
            var calc = OpenFromSettings<TimeCalcViewModel>(m => m.ShowTimeCalcCommand);
            // Start on 10 March at 22:00 and end on 11 March at 06:30, which gives 8 hours 30
            // minutes.
            var march10 = new DateTime(DateTime.Today.Year, 3, 10);

            var period = Mode<PeriodByDatesControl>(calc, 0);
            period.SelectedStartDate = march10;
            period.SelectedStartTime = new TimeSpan(22, 0, 0);
            period.SelectedEndDate = march10.AddDays(1);
            period.SelectedEndTime = new TimeSpan(6, 30, 0);
            Assert.Equal("8 hours 30 minutes", period.ResultIntervalString.ToString());

            var end = Mode<EndDateByPeriodControl>(calc, 1);
            end.SelectedStartDate = march10;
            end.SelectedStartTime = new TimeSpan(23, 0, 0);
            // 23:00 on 10 March plus 2 hours crosses midnight, giving 01:00 on 11 March.
            end.Period = TimeSpan.FromHours(2);
            Assert.Equal($"11 {march10:MMMM}, 01:00", end.ResultDateString.ToString());

            var sum = Mode<TimeCalcControl>(calc, 2);
            // Adds an item, sets it to 90 minutes and flips its operation; the expected sum
            // combines it with the items the control starts with.
            sum.AddTimeItemCommand.Execute(null);
            sum.TimeItems.Last().Time = TimeSpan.FromMinutes(90);
            sum.TimeItems.Last().ChangeOperationCommand.Execute(null);
            Assert.Equal("6 hours 30 minutes", sum.ResultString.ToString());

            // After a restart, reopening the calculator must show mode 2, the last one picked.
            AppHost.Restart();
            Assert.Equal(2, OpenFromSettings<TimeCalcViewModel>(m => m.ShowTimeCalcCommand).SelectedIndex);
        }

        [Fact]
        public void AnEndBeforeTheStartAndANegativeSumGiveTheirMessages()
        {
            StartWithChild();
            var calc = OpenFromSettings<TimeCalcViewModel>(m => m.ShowTimeCalcCommand);

            var period = Mode<PeriodByDatesControl>(calc, 0);
            // An end date one day before the start date yields the first error message.
            period.SelectedEndDate = period.SelectedStartDate.AddDays(-1);
            Assert.Equal(LocalizedResources.TimeCalc_Error_0, period.ResultIntervalString.ToString());

            var sum = Mode<TimeCalcControl>(calc, 2);
            // Flipping the last item's operation and setting it to 7 hours pushes the total below
            // zero.
            sum.TimeItems.Last().ChangeOperationCommand.Execute(null);
            sum.TimeItems.Last().Time = TimeSpan.FromHours(7);
            Assert.Equal(LocalizedResources.TimeCalc_Error_1, sum.ResultString.ToString());
        }

        [Fact]
        public void AboutRatesMailsFeedbackAndOpensTheLinks()
        {
            StartWithChild();
            var about = OpenFromSettings<AboutViewModel>(m => m.GoToAboutCommand);

            Run(about.RateCommand);
            Run(about.FeedbackCommand);
            foreach (var link in new[] { about.GoToVkCommand, about.GoToViberCommand, about.GoToTelegramCommand, about.GoToFacebookCommand })
                Run(link);

            Assert.Equal($"OpenStoreReviewPage({AppIds.AppId})", ((StoreReviewImplementation)CrossStoreReview.Current).Requests.Last());
            var mail = EssentialsHost.Emails.Single();
            Assert.StartsWith("BabySleepTracker_Droid_", mail.Subject);
            Assert.Contains("Application version: 1.0.0", mail.Body);
            Assert.Equal(new[] { "feedback@mail.example" }, mail.To);
            // Hosts are compared in the order the link commands ran.
            Assert.Equal(new[] { "vk.com", "invite.viber.com", "t.me", "www.facebook.com" }, EssentialsHost.OpenedUris.Select(u => u.Host));
        }

        [Fact]
        public void AdvisersShowOnlyInRussianAndTheAdviserPageOpensItsContact()
        {
            StartWithChild();
            AppHost.Wait(Shell.Current.GoToAsync("//profiles"));
            // Under the default language, the support section on the profiles page is hidden.
            Assert.False(((MiscViewModel)AppHost.CurrentPage.BindingContext).IsSupportVisible);

            // Language and country are only read at start, so the app is restarted after they
            // change.
            LanguageSettings.SelectedLanguage = "ru";
            LanguageSettings.SelectedCountry = "RU";
            AppHost.Restart();
            var advisers = OpenFromSettings<AdvisersViewModel>(m => m.GoToAdvisersCommand);
            var adviser = advisers.Items.Single();
            adviser.TapCommand.Execute(adviser);
            // The wait's result is not checked here; the cast below fails if the details page did
            // not open.
            AppHost.Until(() => AppHost.CurrentPage.BindingContext is AdviserDetailsViewModel, 6000);

            var details = (AdviserDetailsViewModel)AppHost.CurrentPage.BindingContext;
            Assert.Equal(adviser.Name, details.PageTitle);
            Run(details.OpenLinkPageCommand);
            // The first item of the sheet opens the adviser's Instagram link.
            TapSheetItem();
            Assert.Equal(new Uri(adviser.Instagram), EssentialsHost.OpenedUris.Single());
        }

        private static void StartWithChild()
        {
            AppHost.Start();
            // The child is stored as selected and aged seven months; the restart makes the app
            // load with it.
            FastContainer.Resolve<IChildRepository>().AddOrUpdate(new ChildItemDb { Name = "Anna", IsSelected = true, Birthday = DateTime.Today.AddMonths(-7) });
            AppHost.Restart();
        }

        /// <summary>The list opens by its registered route (its entry buttons are iOS-only).</summary>
        private static NotificationListViewModel OpenReminders()
        {
            StartWithChild();
            // Clears pending requests left by earlier runs, so the Single calls in the tests see
            // only their own.
            NotificationCenter.Current.CancelAll();
            AppHost.Wait(Shell.Current.GoToAsync(Routes.NotificationListPage));
            var list = (NotificationListViewModel)AppHost.CurrentPage.BindingContext;
            // Waits up to 6000 ms for the list's first load; the wait's result is ignored.
            AppHost.Until(() => list.IsInitCompleted, 6000);
            return list;
        }

        /// <summary>Adds a sleep reminder through the editor dialog; the list reloads 2 s after it closes.</summary>
        private static void AddSleepReminder(NotificationListViewModel list, TimeSpan interval)
        {
            var count = list.Notifications.Count;
            Run(list.AddNotificationCommand);
            var editor = (NotificationEditorDialogViewModel)PopupNavigation.Instance.PopupStack.OfType<NotificationEditorDialogView>().Single().BindingContext;
            editor.Interval = interval;
            Run(editor.SaveCommand);
            // The wait ends as soon as the row count grows past the count read before the add.
            AppHost.Until(() => list.Notifications.Count > count, 6000);
        }

        private static T OpenFromSettings<T>(Func<MiscViewModel, ICommand> command)
        {
            // The profiles tab is bound to MiscViewModel, which exposes the commands for the
            // settings pages.
            AppHost.Wait(Shell.Current.GoToAsync("//profiles"));
            var misc = (MiscViewModel)AppHost.CurrentPage.BindingContext;
            AppHost.Until(() => misc.IsInitCompleted, 6000);
            Run(command(misc));
            // Waits until the current page is bound to a T, then returns that view model.
            AppHost.Until(() => AppHost.CurrentPage.BindingContext is T, 6000);
            return (T)AppHost.CurrentPage.BindingContext;
        }

        /// <summary>Picks a mode in the calculator's picker and returns the control the switcher shows.</summary>
        private static T Mode<T>(TimeCalcViewModel calc, int index)
        {
            // Setting SelectedIndex switches the ViewSwitcher. Each switcher child is a
            // ContentView wrapping one mode's control, at the same index as the mode.
            calc.SelectedIndex = index;
            var switcher = Tree(AppHost.CurrentPage).OfType<ViewSwitcher>().Single();
            // The cast goes through object because T has no constraint that relates it to View.
            return (T)(object)((ContentView)switcher.Children[index]).Content;
        }

        /// <summary>Taps the first item of the open bottom sheet.</summary>
        private static void TapSheetItem()
        {
            // The last popup is the topmost bottom sheet; its items are found through the binding
            // contexts of its elements.
            var item = Tree(PopupNavigation.Instance.PopupStack.Last()).Select(e => e.BindingContext).OfType<BottomSheetItemWithIcon>().First();
            item.Command.Execute(item.CommandParameter);
            AppHost.Settle();
        }

        private static IEnumerable<Element> Tree(Element root)
        {
            // Depth-first and pre-order: the root comes first, then each logical child's subtree
            // in turn.
            return new[] { root }.Concat(((IElementController)root).LogicalChildren.SelectMany(Tree));
        }

        private static void Run(ICommand command)
        {
            // An AsyncCommand is run and awaited through the host, so the test continues only
            // after its task completes; any other command runs with a null parameter.
            if (command is AsyncCommand async)
                AppHost.Wait(async.ExecuteAsync());
            else
                command.Execute(null);
            AppHost.Settle();
        }
    }
}
