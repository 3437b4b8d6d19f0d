using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Android.StandIn;
using GallaNix.Areas.Dialogs;
using GallaNix.Areas.SleepEditor.Controls;
using GallaNix.Areas.SleepEditor.ViewModels;
using GallaNix.Areas.SleepEditor.Views;
using GallaNix.Areas.SleepList.ViewModels;
using GallaNix.Areas.SleepList.ViewModels.Items;
using GallaNix.DAL.Models.Children;
using GallaNix.DAL.Models.Events;
using GallaNix.DAL.Models.Sleeps;
using GallaNix.DAL.Repositories;
using GallaNix.Infrastructure.Controls;
using GallaNix.Infrastructure.Controls.Dialogs;
using GallaNix.Infrastructure.Controls.Pickers;
using GallaNix.Infrastructure.Services;
using GallaNix.Infrastructure.Settings;
using GallaNix.Resources;
using Rg.Plugins.Popup.Services;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Core.Infrastructure.Container;
using Xamarin.Forms;
using XamarinForms.Core.Controls;
using XamarinForms.Core.Controls.BottomSheets.Models;
using Xunit;

namespace GallaNix.Tests
{
    public class SleepEditorTests
    {
        /// <summary>
        /// One sleep goes through the full cycle: it is created with a place, a tag and a comment,
        /// then edited twice, and finally deleted.
        /// </summary>
        [Fact]
        public void SleepIsAddedThroughTheEditorThenEditedAndDeleted()
        {
            var list = StartWithChild();
            // The sleep runs from 23:00 two days ago to 01:00 the next day. After one step back,
            // the list shows it as its single row.
            var day = DateTime.Today.AddDays(-2);

            Run(list.AddSleepToolbarCommand);
            var editor = Editor();
            var common = AppHost.Descendants(AppHost.CurrentPage).OfType<SleepEditorCommonControl>().Single();
            var timePickers = AppHost.Descendants(common).OfType<TimePickerControl>().ToArray();
            var datePickers = AppHost.Descendants(common).OfType<DatePickerControl>().ToArray();
            // The first date picker sets the start date. Time picker 0 sets the start and time
            // picker 1 sets the end.
            Pick(datePickers[0], day);
            Pick(timePickers[0], new TimeSpan(23, 0, 0));
            Pick(timePickers[1], new TimeSpan(1, 0, 0));
            // An end time earlier than the start time moves the end date to the next day and sets
            // the night flag.
            Assert.Equal(day.AddDays(1), editor.EndDate);
            Assert.True(editor.IsNight);

            Run(editor.AddSleepPlaceCommand);
            var placeDialog = (SleepPlaceEditorDialog)PopupNavigation.Instance.PopupStack.Single();
            ((SleepPlaceEditorDialogViewModel)placeDialog.BindingContext).Comment = "Pram";
            Run(((SleepPlaceEditorDialogViewModel)placeDialog.BindingContext).SaveCommand);
            // The editor holds four places once the new one is added, so three existed beforehand.
            Assert.True(AppHost.Until(() => editor.SleepPlaces.Count == 4, 5000));
            // The new place appears as a checkbox labelled with its comment text, and checking it
            // selects the place.
            var pram = AppHost.Descendants(common).OfType<FlatCheckBox>().Single(x => x.Text == "Pram");
            pram.IsChecked = true;

            Run(editor.AddTagCommand);
            var tagDialog = (TagEditorDialog)PopupNavigation.Instance.PopupStack.Single();
            ((TagEditorDialogViewModel)tagDialog.BindingContext).Header = "Teething";
            Run(((TagEditorDialogViewModel)tagDialog.BindingContext).SaveCommand);
            Assert.True(AppHost.Until(() => editor.SelectedTags.Count == 1, 5000));
            editor.Comment = "calm";
            Run(editor.SaveCommand);
            Assert.True(AppHost.Until(() => AppHost.CurrentPage != null && AppHost.CurrentPage.BindingContext == list, 5000));

            var stored = FastContainer.Resolve<ISleepRepository>().GetSleepsForDate(day, 1).Single();
            // 23:00 plus 2 hours is 01:00 the next day, which is day.AddHours(25).
            Assert.Equal((day.AddHours(23), day.AddHours(25), true, "calm"), (stored.StartTime, stored.EndTime.Value, stored.IsNight, stored.Comment));
            // The stored sleep keeps only a place id, which is resolved to its header through the
            // places facade.
            Assert.Equal("Pram", FastContainer.Resolve<ISleepPlacesFacade>().GetById(stored.Place.Value).Header);

            Run(list.PreviousDayCommand);
            // The list sets InputTransparent while it reloads, and clears it once it accepts taps
            // again.
            Assert.True(AppHost.Until(() => !list.InputTransparent, 5000));
            TapMenu(list.SleepListItems.OfType<SleepItemViewModel>().Single(), LocalizedResources.Edit_Verb);
            editor = Editor();
            // Reopening the sleep in the editor must restore its comment, its selected place and
            // its tag.
            Assert.Equal(("calm", "Pram", "Teething"), (editor.Comment, editor.SleepPlaces.Single(x => x.IsSelected).Header, editor.SelectedTags.Single().Header));
            // After another tab and back, picking a place still clears the one picked before.
            var tabs = Shell.Current.CurrentItem;
            tabs.CurrentItem = tabs.Items[1];
            tabs.CurrentItem = tabs.Items[0];
            var cot = AppHost.Descendants(AppHost.CurrentPage).OfType<FlatCheckBox>().First(x => x.Text != "Pram");
            cot.IsChecked = true;
            // Exactly one place may remain selected after another is checked.
            Assert.Equal(cot.Text, editor.SleepPlaces.Single(x => x.IsSelected).Header);
            editor.Comment = "woke once";
            Run(editor.ShowTagsDialogCommand);
            var tagPicker = (TagSelectionDialogViewModel)PopupNavigation.Instance.PopupStack.Single().BindingContext;
            // Takes the first tag the picker shows as unselected, which is one of the app's own
            // tags.
            var seededTag = tagPicker.Tags.First(x => !x.IsSelected);
            Run(tagPicker.SelectTagCommand, seededTag);
            Run(tagPicker.SaveCommand);
            Assert.True(AppHost.Until(() => editor.SelectedTags.Count == 2, 5000));
            // Finds the delete button of the chip bound to that tag and removes the tag again
            // before saving.
            var chipDelete = AppHost.Descendants(AppHost.CurrentPage).OfType<ImageButton>().Single(x => x.BindingContext == editor.SelectedTags.Single(t => t.Id == seededTag.Id));
            Run(chipDelete.Command, chipDelete.CommandParameter);
            Run(editor.SaveCommand);
            Assert.True(AppHost.Until(() => AppHost.CurrentPage.BindingContext == list && !list.InputTransparent, 5000));
            Assert.Equal("woke once", FastContainer.Resolve<ISleepRepository>().GetById(stored.Id).Comment);
            // Only one tag relation is left after the chip removal, and its tag id is expected to
            // be 3.
            Assert.Equal(3, FastContainer.Resolve<ISleepRelationsRepository>().GetRelationsForSleep(stored.Id).Single().TagId);

            // With places hidden, saving the sleep keeps its stored place.
            var placeId = FastContainer.Resolve<ISleepRepository>().GetById(stored.Id).Place;
            AppSettings.ShowSleepPlaces = false;
            TapMenu(list.SleepListItems.OfType<SleepItemViewModel>().Single(), LocalizedResources.Edit_Verb);
            Run(Editor().SaveCommand);
            Assert.True(AppHost.Until(() => AppHost.CurrentPage.BindingContext == list && !list.InputTransparent, 5000));
            Assert.Equal(placeId, FastContainer.Resolve<ISleepRepository>().GetById(stored.Id).Place);

            TapMenu(list.SleepListItems.OfType<SleepItemViewModel>().Single(), LocalizedResources.Edit_Verb);
            Editor();
            // Confirms the delete alert in advance; the page's single toolbar item runs the
            // delete.
            FormsHost.AlertAnswers.Enqueue(true);
            Run(AppHost.CurrentPage.ToolbarItems.Single().Command);
            Assert.True(AppHost.Until(() => AppHost.CurrentPage.BindingContext == list, 5000));
            Assert.Null(FastContainer.Resolve<ISleepRepository>().GetById(stored.Id));
            // Deleting the sleep also removes its tag relations.
            Assert.Empty(FastContainer.Resolve<ISleepRelationsRepository>().GetRelationsForSleep(stored.Id));
        }

        [Fact]
        public void NightFlagIsSetAndClearedOnTheEditorPage()
        {
            var list = StartWithChild();
            var day = DateTime.Today.AddDays(-1);
            // Opens a new sleep on the editor for yesterday with the given times, and returns the
            // night-sleep switch control.
            SettingsSwitchControl AddSleep(TimeSpan start, TimeSpan end)
            {
                Run(list.AddSleepToolbarCommand);
                Editor();
                var common = AppHost.Descendants(AppHost.CurrentPage).OfType<SleepEditorCommonControl>().Single();
                var timePickers = AppHost.Descendants(common).OfType<TimePickerControl>().ToArray();
                Pick(AppHost.Descendants(common).OfType<DatePickerControl>().First(), day);
                Pick(timePickers[0], start);
                Pick(timePickers[1], end);
                return AppHost.Descendants(common).OfType<SettingsSwitchControl>().Single(x => x.Text == LocalizedResources.NightSleep);
            }

            // 22:05-23:15 is switched to a night sleep: an unanswered mismatch warning would cancel the save.
            var night = AddSleep(new TimeSpan(22, 5, 0), new TimeSpan(23, 15, 0));
            Assert.False(night.IsToggled);
            // The inner Switch is toggled as a user would toggle it, rather than through the view
            // model.
            AppHost.Descendants(night).OfType<Switch>().Single().IsToggled = true;
            Run(Editor().SaveCommand);
            Assert.True(AppHost.Until(() => AppHost.CurrentPage.BindingContext == list && !list.InputTransparent, 5000));
            Assert.True(FastContainer.Resolve<ISleepRepository>().GetSleepsForDate(day, 1).Single(x => x.StartTime.Hour == 22).IsNight);

            // An end before the start guesses a night; the corrected day sleep is switched back.
            night = AddSleep(new TimeSpan(13, 0, 0), new TimeSpan(12, 0, 0));
            Assert.True(night.IsToggled);
            // Moving the end to the same day at 14:00 makes a one-hour day sleep from 13:00.
            Editor().EndDate = day;
            Editor().EndTime = new TimeSpan(14, 0, 0);
            AppHost.Descendants(night).OfType<Switch>().Single().IsToggled = false;
            Run(Editor().SaveCommand);
            Assert.True(AppHost.Until(() => AppHost.CurrentPage.BindingContext == list, 5000));
            Assert.False(FastContainer.Resolve<ISleepRepository>().GetSleepsForDate(day, 1).Single(x => x.StartTime.Hour == 13).IsNight);
        }

        [Theory]
        [InlineData(-1, "10:45", -1, "11:00", false, "SleepEditor_Validation_Events_Error1")]
        [InlineData(-1, "10:00", -1, "10:00", false, "SleepEditor_Validation_Sleep_Error2")]
        [InlineData(-1, "10:00", 0, "09:00", false, "SleepEditor_Validation_Sleep_Error3")]
        [InlineData(-2, "10:00", -1, "10:01", true, "AddEditDreamViewModel_Error_4")]
        [InlineData(-1, "10:00", -1, "10:15", false, "SleepEditor_Validation_Events_Error2")]
        [InlineData(-1, "08:00", -1, "11:00", false, "SleepEditor_Validation_Sleep_Error5_Part1")]
        public void InvalidSleepGivesItsMessageAndIsNotSaved(int startDay, string start, int endDay, string end, bool isNight, string message)
        {
            // Sleep 1 runs from 10:00 to 11:00 yesterday with a feeding at 10:30, and sleep 2 runs
            // from 07:00 to 09:00. The rows move the feeding outside the sleep (10:45-11:00 and
            // 10:00-10:15), set equal start and end, end on today, set a night sleep starting two
            // days ago, or overlap sleep 2 (08:00-11:00).
            var day = DateTime.Today.AddDays(-1);
            var list = StartWithChild(
                new SleepItemDb { ChildId = 1, StartTime = day.AddHours(10), EndTime = day.AddHours(11) },
                new SleepItemDb { ChildId = 1, StartTime = day.AddHours(7), EndTime = day.AddHours(9) });
            // SleepId 1 ties the feeding to the first seeded sleep.
            FastContainer.Resolve<IEventsRepository>().AddOrUpdate(new SleepFoodDb { ChildId = 1, SleepId = 1, StartDate = day.AddHours(10.5), Type = 1 });
            // The list opens on today, so one step back shows yesterday's sleeps.
            Run(list.PreviousDayCommand);
            Assert.True(AppHost.Until(() => !list.InputTransparent, 5000));
            TapMenu(list.SleepListItems.OfType<SleepItemViewModel>().Single(x => x.Id == 1), LocalizedResources.Edit_Verb);
            var editor = Editor();

            editor.StartDate = DateTime.Today.AddDays(startDay);
            editor.StartTime = TimeSpan.Parse(start);
            editor.EndDate = DateTime.Today.AddDays(endDay);
            editor.EndTime = TimeSpan.Parse(end);
            editor.IsNight = isNight;
            Run(editor.SaveCommand);

            var dialog = Assert.IsType<MessageDialog>(PopupNavigation.Instance.PopupStack.Single());
            // The message key is looked up by reflection as a static property of
            // LocalizedResources.
            var expected = (string)typeof(LocalizedResources).GetProperty(message).GetValue(null);
            // The check is StartsWith, so the dialog may append more text after the resource
            // string.
            Assert.StartsWith(expected, dialog.FindByName<Label>("lblMessage").Text);
            // Sleep 1 keeps its original start, which shows the invalid edit was not saved.
            Assert.Equal(day.AddHours(10), FastContainer.Resolve<ISleepRepository>().GetById(1).StartTime);
        }

        [Fact]
        public void EventsOfARunningSleepAreAddedFromTheListAndEditedAndRemovedInTheEditor()
        {
            var start = DateTime.Today.AddDays(-1).AddHours(22);
            // A sleep with no EndTime is still running; it started at 22:00 yesterday.
            var list = StartWithChild(new SleepItemDb { ChildId = 1, StartTime = start, IsNight = true });
            var row = list.SleepListItems.OfType<SleepItemViewModel>().Single();

            TapMenu(row, LocalizedResources.SleepEventsEditor_Add);
            var dialog = (EventEditorDialog)PopupNavigation.Instance.PopupStack.Single();
            var dialogModel = (EventEditorDialogViewModel)dialog.BindingContext;
            var timePicker = AppHost.Descendants(dialog).OfType<TimePickerControl>().Single();
            var datePicker = AppHost.Descendants(dialog).OfType<DatePickerControl>().Single();
            // The event date is limited to the range from the sleep's start to today.
            Assert.Equal((start, DateTime.Today), (datePicker.MinimumDate.Value, datePicker.MaximumDate.Value));
            Pick(datePicker, start.Date);
            // On the start date, the event time ranges from 22:00 to 23:59.
            Assert.Equal((new TimeSpan(22, 0, 0), new TimeSpan(23, 59, 0)), (timePicker.MinimumTime.Value, timePicker.MaximumTime.Value));
            Pick(datePicker, DateTime.Today);
            Pick(timePicker, new TimeSpan(2, 15, 0));
            var now = DateTime.Now;
            // A time of 02:15 that is still in the future is expected to be stored as the current
            // minute.
            var feedingTime = DateTime.Today.AddHours(2.25) < now ? DateTime.Today.AddHours(2.25) : new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0);
            AppHost.Descendants(dialog).OfType<FlatCheckBox>().Single(x => x.Text == LocalizedResources.Food).IsChecked = true;
            Run(dialogModel.SaveCommand);

            var events = FastContainer.Resolve<IEventsRepository>();
            var feeding = events.GetEventsBySleep(1).Single();
            // The feeding is stored with type 1 for the only child.
            Assert.Equal((feedingTime, 1, 1), (feeding.StartDate, feeding.Type.Value, feeding.ChildId));

            Assert.True(AppHost.Until(() => !list.InputTransparent, 5000));
            TapMenu(list.SleepListItems.OfType<SleepItemViewModel>().Single(), LocalizedResources.Edit_Verb);
            var editor = Editor();
            Run(editor.AddEventCommand);
            dialogModel = (EventEditorDialogViewModel)PopupNavigation.Instance.PopupStack.Single().BindingContext;
            Assert.True(dialogModel.IsFeeding);
            // This second event is saved as a sleep break, which is stored below with type 0 and
            // no comment.
            dialogModel.IsSleepBreak = true;
            Run(dialogModel.SaveCommand);
            // Tapping the feeding row opens its sheet, and the Edit item reopens the dialog.
            Tap(AppHost.CurrentPage, editor.Events.Single(x => x.InnerItem.Id == feeding.Id));
            TapSheet(LocalizedResources.Edit_Verb);
            dialogModel = (EventEditorDialogViewModel)PopupNavigation.Instance.PopupStack.Single().BindingContext;
            dialogModel.Comment = "bottle";
            Run(dialogModel.SaveCommand);
            Run(editor.SaveCommand);
            Assert.True(AppHost.Until(() => AppHost.CurrentPage.BindingContext == list && !list.InputTransparent, 5000));
            var stored = events.GetEventsBySleep(1).OrderBy(x => x.Id).ToArray();
            // Ordered by id, the feeding comes first with its comment, then the break.
            Assert.Equal(new[] { (1, "bottle"), (0, null) }, stored.Select(x => (x.Type.Value, x.Comment)));

            TapMenu(list.SleepListItems.OfType<SleepItemViewModel>().Single(), LocalizedResources.Edit_Verb);
            editor = Editor();
            Tap(AppHost.CurrentPage, editor.Events.Single(x => x.InnerItem.Id == feeding.Id));
            TapSheet(LocalizedResources.Common_Remove);
            Run(editor.SaveCommand);
            Assert.True(AppHost.Until(() => AppHost.CurrentPage.BindingContext == list, 5000));
            // After removing the feeding, only the sleep break is left.
            Assert.Equal(0, events.GetEventsBySleep(1).Single().Type);
        }

        private SleepListViewModel StartWithChild(params SleepItemDb[] sleeps)
        {
            AppHost.Start();
            // The sleeps passed in use ChildId 1, so they rely on this child being stored with id
            // 1.
            FastContainer.Resolve<IChildRepository>().AddOrUpdate(new ChildItemDb { Name = "Anna", Birthday = DateTime.Today.AddMonths(-6), IsSelected = true });
            foreach (var sleep in sleeps)
            {
                FastContainer.Resolve<ISleepRepository>().AddOrUpdate(sleep);
            }

            AppHost.Restart();
            var list = (SleepListViewModel)AppHost.CurrentPage.BindingContext;
            // Waits for both the first load and input to be re-enabled before any tap is made.
            Assert.True(AppHost.Until(() => list.IsInitCompleted && !list.InputTransparent, 5000));
            return list;
        }

        private static void TapMenu(SleepItemViewModel row, string action)
        {
            Run(row.TapCommand, row);
            TapSheet(action);
        }

        private static void TapSheet(string action)
        {
            var sheet = PopupNavigation.Instance.PopupStack.Last();
            // Takes the first sheet item whose text matches the action, then taps it through its
            // view.
            Tap(sheet, AppHost.Descendants(sheet).Select(x => x.BindingContext).OfType<BottomSheetItem>().First(x => x.Text == action));
        }

        /// <summary>Taps the view that shows the given item, as a finger on its touch effect.</summary>
        private static void Tap(Element root, object item)
        {
            // Only a view that has a TouchEffect command counts as tappable; the first view bound
            // to the item with one is used.
            var view = AppHost.Descendants(root).OfType<View>().First(x => x.BindingContext == item && TouchEffect.GetCommand(x) != null);
            Run(TouchEffect.GetCommand(view), TouchEffect.GetCommandParameter(view));
        }

        private static SleepEditorViewModel Editor()
        {
            // Waits until the editor page is current and its view model has finished loading.
            Assert.True(AppHost.Until(() => AppHost.CurrentPage is SleepEditorPage page && ((SleepEditorViewModel)page.BindingContext).IsInitCompleted, 5000));
            return (SleepEditorViewModel)AppHost.CurrentPage.BindingContext;
        }

        private static void Run(ICommand command, object parameter = null)
        {
            switch (command)
            {
                case AsyncCommand asyncCommand:
                    AppHost.Wait(asyncCommand.ExecuteAsync());
                    break;
                // The type argument of AsyncCommand<T> is unknown here, so ExecuteAsync is found
                // and called by reflection with the given parameter.
                case var generic when generic.GetType().IsGenericType && generic.GetType().GetGenericTypeDefinition() == typeof(AsyncCommand<>):
                    AppHost.Wait(((Task)generic.GetType().GetMethod("ExecuteAsync").Invoke(generic, new[] { parameter })));
                    break;
                default:
                    command.Execute(parameter);
                    break;
            }

            // Lets pending UI work run before the next step reads state.
            AppHost.Settle(50);
        }

        private static void Pick(TimePickerControl picker, TimeSpan time)
        {
            UserDialogs.Instance.TimePromptAnswers.Enqueue(new TimePromptResult(true, time));
            picker.OpenPickerCommand.Execute(null);
            AppHost.Settle(50);
        }

        private static void Pick(DatePickerControl picker, DateTime date)
        {
            // Same pattern for dates: the queued result is what the picker receives when it opens.
            UserDialogs.Instance.DatePromptAnswers.Enqueue(new DatePromptResult(true, date));
            picker.OpenPickerCommand.Execute(null);
            AppHost.Settle(50);
        }
    }
}
