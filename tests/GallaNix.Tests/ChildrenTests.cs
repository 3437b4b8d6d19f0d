using System;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using Android.StandIn;
using GallaNix.Areas.Additional.ViewModels.Items;
using GallaNix.Areas.Children.ViewModels;
using GallaNix.Areas.Children.Views;
using GallaNix.Areas.Onboarding.ViewModels;
using GallaNix.Areas.SleepList.ViewModels;
using GallaNix.Areas.SleepList.Views;
using GallaNix.DAL.Models.Children;
using GallaNix.DAL.Models.Sleeps;
using GallaNix.DAL.Repositories;
using GallaNix.Infrastructure;
using GallaNix.Infrastructure.Settings;
using GallaNix.Resources;
using Rg.Plugins.Popup.Services;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Core.Infrastructure.Container;
using Xamarin.Essentials;
using Xamarin.Forms;
using XamarinForms.Core.Controls.BottomSheets.Models;
using XamarinForms.Core.Helpers;
using XamarinForms.Core.ViewModels;
using Xunit;

namespace GallaNix.Tests
{
    /// <summary>Start and first page, onboarding, child profile, child list.</summary>
    public class ChildrenTests
    {
        /// <summary>
        /// Each of the first three presses shows Next and advances Position. At 3 the text becomes
        /// Begin, and the next press opens the editor flagged as coming from app start.
        /// </summary>
        [Fact]
        public void OnboardingNextMovesToBeginWhichOpensTheFirstStartEditor()
        {
            AppHost.Start();
            var onboarding = Vm<OnboardingViewModel>();

            for (var i = 0; i < 3; i++)
            {
                Assert.Equal(LocalizedResources.Onboarding_Next, onboarding.ButtonText);
                Run(onboarding.BeginWorkCommand);
            }

            Assert.Equal(3, onboarding.Position);
            Assert.Equal(LocalizedResources.Onboarding_Begin, onboarding.ButtonText);
            Run(onboarding.BeginWorkCommand);
            Assert.IsType<ChildEditorPage>(AppHost.CurrentPage);
            Assert.True(Vm<ChildEditorViewModel>().IsFromAppStart);
        }

        [Fact]
        public void FirstStartEditorRefusesAnEmptyNameAndLeavingThenStoresAnnaAndOpensHerSleeps()
        {
            AppHost.Start();
            // With no child stored, the restart lands on the first-start editor.
            AppHost.Restart();
            var editor = Vm<ChildEditorViewModel>();

            // An empty name is refused with a popup.
            Run(editor.SaveCommand);
            Assert.Equal(LocalizedResources.ChildEditor_Validation_Error1, PopupMessage());
            // Closing is refused while no child exists; the editor stays and nothing is stored.
            Run(editor.CloseCommand);
            Assert.Equal(LocalizedResources.ChildEditor_Error_ZeroChildren, PopupMessage());
            Assert.Empty(Children.GetAll());
            Assert.IsType<ChildEditorPage>(AppHost.CurrentPage);

            editor.Name = "Anna";
            editor.Birthday = new DateTime(2024, 1, 10);
            editor.IsMale = false;
            Run(editor.SaveCommand);

            var anna = Assert.Single(Children.GetAll());
            // IsMale false is stored as Sex 2, and the only child is selected.
            Assert.Equal((2, new DateTime(2024, 1, 10), true), (anna.Sex, anna.Birthday, anna.IsSelected));
            Assert.IsType<SleepListPage>(AppHost.CurrentPage);
            Assert.Equal("Anna", Vm<SleepListViewModel>().SelectedChildName);
        }

        /// <summary>
        /// Neither child is stored as selected. The start selects the first one added and writes
        /// that back to the repository.
        /// </summary>
        [Fact]
        public void StartWithChildrenNoneSelectedSelectsTheFirstOnTheSleepsTab()
        {
            AppHost.Start();
            Children.AddOrUpdate(new ChildItemDb { Name = "Anna", Birthday = DateTime.Today });
            Children.AddOrUpdate(new ChildItemDb { Name = "Boris", Birthday = DateTime.Today });
            AppHost.Restart();

            Assert.Equal("Anna", Vm<SleepListViewModel>().SelectedChildName);
            Assert.Equal("Anna", Children.FindSelected().Name);
        }

        [Fact]
        public void StartRunsThePurchaseCheckTracksTheVersionCountsTheOpeningAndTicksEveryMinute()
        {
            AppHost.Start();
            // After the first start the check date is still MinValue and the launch counts as the
            // first; the restart sets both.
            Assert.Equal(DateTime.MinValue, InAppSettings.LastInAppCheckDate);
            Assert.True(VersionTracking.IsFirstLaunchEver);

            AppHost.Restart();
            var ticks = 0;
            // The subscription comes after the restart, so only ticks from this run's timer are
            // counted.
            EventAggregator.Current.Subscribe(EventAggregatorKeys.TimerTickKey, () => ticks++);
            FormsHost.FireTimers();

            Assert.Equal(DateTime.Today, InAppSettings.LastInAppCheckDate);
            Assert.False(VersionTracking.IsFirstLaunchEver);
            // The start and the restart each count one opening.
            Assert.Equal(2, AppSettings.AppOpenedCount);
            Assert.Equal(TimeSpan.FromMinutes(1), Assert.Single(FormsHost.Timers).Interval);
            Assert.Equal(1, ticks);

            var activity = AndroidHost.CurrentActivity;
            activity.PerformPause();
            activity.PerformStop();
            // The pause, stop, start and resume cycle keeps exactly one timer. A further tick
            // reaches 2, so the timer neither stopped nor doubled.
            activity.PerformStart();
            activity.PerformResume();
            FormsHost.FireTimers();
            Assert.Equal(2, ticks);
        }

        /// <summary>
        /// Two days back triggers the check and stamps today. A check made today leaves the date
        /// alone.
        /// </summary>
        [Theory]
        [InlineData(2, true)]
        [InlineData(0, false)]
        public void ThePurchaseCheckRunsAgainOnlyAfterMoreThanADay(int daysAgo, bool checks)
        {
            AppHost.Start();
            InAppSettings.LastInAppCheckDate = DateTime.Today.AddDays(-daysAgo);
            AppHost.Restart();

            Assert.Equal(checks ? DateTime.Today : DateTime.Today.AddDays(-daysAgo), InAppSettings.LastInAppCheckDate);
        }

        [Fact]
        public void SettingsListShowsEachChildWithAgeAndItsMenuSelectsAndEdits()
        {
            StartWith("Anna", "Boris");
            var rows = SettingsRows();

            Assert.Equal(new[] { "Anna", "Boris" }, rows.Select(r => RowText(r).Split('\n')[0]));
            // A child born a year ago shows a one-year age in its row.
            Assert.Contains($"1 {StringHelperYear()}", RowText(rows[0]));
            Assert.Contains("52", RowText(rows[0]));

            Tap(rows[1]);
            // A child that is not selected offers select, edit and remove.
            Assert.Equal(new[] { LocalizedResources.Select_Verb, LocalizedResources.Edit_Verb, LocalizedResources.Common_Remove }, SheetTexts());
            Pick(LocalizedResources.Select_Verb);
            Assert.Equal("Boris", Children.FindSelected().Name);
            // The flags are read from freshly fetched rows, so the list must be rebuilt after
            // selecting.
            Assert.Equal(new[] { false, true }, SettingsRows().Select(r => ((ChildItemViewModel)r.BindingContext).IsSelected));

            Tap(SettingsRows()[0]);
            Pick(LocalizedResources.Edit_Verb);
            var editor = Vm<ChildEditorViewModel>();
            Assert.Equal(LocalizedResources.ChildEditor_EditChildTitle, editor.PageTitle);
            editor.Name = "Annie";
            editor.IsMale = true;
            Run(editor.SaveCommand);

            // Editing updates the child in place, so the count stays at two.
            Assert.Equal(2, Children.GetAll().Length);
            // IsMale true is stored as Sex 1.
            Assert.Equal(1, Children.GetAll().Single(c => c.Name == "Annie").Sex);
            Assert.StartsWith("Annie", RowText(SettingsRows()[0]));
        }

        [Fact]
        public void RemovingAChildWithSleepsAsksThenDeletesItAndItsSleepsAndSelectsTheOther()
        {
            StartWith("Anna", "Boris");
            var anna = Children.FindSelected();
            Sleeps.AddOrUpdate(new SleepItemDb { ChildId = anna.Id, StartTime = DateTime.Today.AddHours(-3), EndTime = DateTime.Today.AddHours(-1) });

            // The first alert is declined, so nothing is removed.
            FormsHost.AlertAnswers.Enqueue(false);
            Tap(SettingsRows()[0]);
            Pick(LocalizedResources.Common_Remove);
            Assert.Equal(2, Children.GetAll().Length);

            FormsHost.AlertAnswers.Enqueue(true);
            Tap(SettingsRows()[0]);
            Pick(LocalizedResources.Common_Remove);

            // The confirmation names the child and warns that the sleeps go too.
            Assert.Equal(string.Format(LocalizedResources.ChildEditor_RemoveWithSleeps, "Anna"), FormsHost.Alerts.Last().Message);
            Assert.Equal("Boris", Assert.Single(Children.GetAll()).Name);
            Assert.True(Children.GetAll()[0].IsSelected);
            Assert.False(Sleeps.HasSleepsForChild(anna.Id));
            var row = Assert.Single(SettingsRows());
            Tap(row);
            // The last child left cannot be removed.
            Assert.DoesNotContain(LocalizedResources.Common_Remove, SheetTexts());
        }

        [Fact]
        public void PickingAChildFromTheSleepsTitleSwitchesTheSettingsList()
        {
            StartWith("Anna", "Boris");
            Assert.True(((ChildItemViewModel)SettingsRows()[0].BindingContext).IsSelected);
            AppHost.Wait(Shell.Current.GoToAsync("//tab_list/list"));
            var list = Vm<SleepListViewModel>();
            // Commands run only once the list accepts input, waiting up to 10000 ms.
            Assert.True(AppHost.Until(() => !list.InputTransparent, 10000));

            // The action sheet answer picks Boris by name.
            FormsHost.ActionSheetAnswers.Enqueue("Boris");
            Run(list.ShowChildrenDialogCommand);

            Assert.Equal("Boris", list.SelectedChildName);
            Assert.Equal("Boris", Children.FindSelected().Name);
            Assert.Equal(new[] { false, true }, SettingsRows().Select(r => ((ChildItemViewModel)r.BindingContext).IsSelected));
        }

        private static IChildRepository Children => FastContainer.Resolve<IChildRepository>();

        private static ISleepRepository Sleeps => FastContainer.Resolve<ISleepRepository>();

        private static T Vm<T>() => (T)AppHost.CurrentPage.BindingContext;

        private static string StringHelperYear() => GallaNix.Infrastructure.Helpers.StringHelper.GetYearDurationNominative(1);

        /// <summary>Children born a year ago, the first selected; the app restarted on the Sleeps tab.</summary>
        private static void StartWith(params string[] names)
        {
            AppHost.Start();
            foreach (var name in names)
                Children.AddOrUpdate(new ChildItemDb { Name = name, Birthday = DateTime.Today.AddYears(-1), IsSelected = name == names[0] });
            AppHost.Restart();
        }

        private static void Run(ICommand command, object parameter = null)
        {
            // A generic async command needs its typed parameter to be awaited. Any other command
            // runs through Execute.
            if (command is AsyncCommand async)
                AppHost.Wait(async.ExecuteAsync());
            else if (command is AsyncCommand<ChildItemViewModel> asyncItem)
                AppHost.Wait(asyncItem.ExecuteAsync((ChildItemViewModel)parameter));
            else
                command.Execute(parameter);
            AppHost.Settle();
        }

        /// <summary>The rows of the Settings tab's child list.</summary>
        private static View[] SettingsRows()
        {
            AppHost.Wait(Shell.Current.GoToAsync("//profiles"));
            var misc = Vm<ViewModelBase>();
            // Rows are read only after init has finished and the page accepts input.
            Assert.True(AppHost.Until(() => misc.IsInitCompleted && !misc.InputTransparent, 10000));
            return AppHost.CurrentPage.FindByName<StackLayout>("stkChildren").Children.ToArray();
        }

        private static string RowText(View row) =>
            string.Concat(((Grid)row).Children.OfType<Label>().Single().FormattedText.Spans.Select(s => s.Text)).Replace(Environment.NewLine + Environment.NewLine, "\n");

        /// <summary>
        /// Runs the row's touch command with its parameter, as a tap would.
        /// </summary>
        private static void Tap(View row) => Run(TouchEffect.GetCommand(row), TouchEffect.GetCommandParameter(row));

        private static BottomSheetItem[] SheetItems() =>
            PopupNavigation.Instance.PopupStack.Last().FindByName<StackLayout>("stkRoot").Children.Select(c => c.BindingContext).OfType<BottomSheetItem>().ToArray();

        private static string[] SheetTexts() => SheetItems().Select(i => i.Text).ToArray();

        private static void Pick(string text)
        {
            var item = SheetItems().Single(i => i.Text == text);
            Run(item.Command, item.CommandParameter);
        }

        private static string PopupMessage() => PopupNavigation.Instance.PopupStack.Last().FindByName<Label>("lblMessage").Text;
    }
}
