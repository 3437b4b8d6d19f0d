using System;
using System.Collections.Generic;
using System.Linq;
using Android.StandIn;
using GallaNix.Areas.Additional.ViewModels;
using GallaNix.Areas.SleepNorms.ViewModels;
using GallaNix.Areas.SleepNorms.ViewModels.Items;
using GallaNix.DAL.Models.Children;
using GallaNix.DAL.Models.Norms;
using GallaNix.DAL.Models.Sleeps;
using GallaNix.Areas.SleepList.ViewModels;
using GallaNix.Areas.SleepStats.Models.Stats;
using GallaNix.Areas.SleepStats.Models.Stats.Base;
using GallaNix.Models;
using GallaNix.Infrastructure.Services;
using GallaNix.DAL.Repositories;
using GallaNix.Resources;
using Rg.Plugins.Popup.Services;
using Xamarin.Core.Infrastructure.Container;
using Xamarin.Forms;
using XamarinForms.Core.Controls.BottomSheets.Models;
using XamarinForms.Core.ViewModels;
using Xunit;

namespace GallaNix.Tests
{
    /// <summary>
    /// Drives the sleep norms screens through the running app. Each test starts the app again with
    /// one selected child of the given age in months.
    /// </summary>
    public class SleepNormsTests
    {
        [Fact]
        public void NormsListDisablesEditsRemovesAndResets()
        {
            // A six-month-old sees the 13 default norms, sorted by first month, and today has a
            // norm to take badges from.
            var list = OpenNorms(6);
            Assert.Equal(13, list.Items.Count);
            Assert.Equal(list.Items.Select(x => x.InnerItem.MonthMin).OrderBy(x => x), list.Items.Select(x => x.InnerItem.MonthMin));
            Assert.NotNull(Badges());

            var six = list.Items.Single(x => x.IsCurrentAge);
            // Disabling only sets IsEnabled to false in the repository, and the facade then finds
            // no norm for today.
            Choose(list, six, LocalizedResources.Disable_Verb);
            Assert.False(FastContainer.Resolve<ISleepNormRepository>().GetAll().Single(x => x.Id == six.Id).IsEnabled);
            Assert.Null(Badges());
            Choose(list, six, LocalizedResources.Enable_Verb);
            Assert.NotNull(Badges());

            // Edit opens the editor on the chosen norm. Going back is needed before the next row
            // menu can open on the list.
            Choose(list, six, LocalizedResources.Edit_Verb);
            Assert.IsType<SleepNormsEditorViewModel>(AppHost.CurrentPage.BindingContext);
            Assert.Equal(6, ((SleepNormsEditorViewModel)AppHost.CurrentPage.BindingContext).MonthMin);
            AppHost.Wait(Shell.Current.GoToAsync(".."));

            Choose(list, six, LocalizedResources.Common_Remove);
            Assert.Equal(12, FastContainer.Resolve<ISleepNormRepository>().GetAll().Length);
            // The row object itself leaves the list, and 12 norms stay stored.
            Assert.DoesNotContain(six, list.Items);

            // Reset asks first. The queued true confirms it, and all 13 defaults come back, the
            // removed one included.
            FormsHost.AlertAnswers.Enqueue(true);
            Run(list, list.ResetNormsCommand);
            Assert.Equal(13, FastContainer.Resolve<ISleepNormRepository>().GetAll().Length);
            Assert.Equal(13, list.Items.Count);
        }

        [Fact]
        public void ADisabledNormGivesTheSleepListNoBadges()
        {
            var day = DateTime.Today.AddDays(-1);
            // One hour of day sleep yesterday is below the norm for the child's age, so the day
            // starts with the LessNorm badge.
            StartWithChild(6, new SleepItemDb { ChildId = 1, StartTime = day.AddHours(9), EndTime = day.AddHours(10) });
            Assert.True(AppHost.Until(() => DaySleepBadge(day) == IndicatorColorType.LessNorm));
            var list = ShowNorms();
            // The norm for the child's age on that day (five or six months, by the calendar) is the one disabled.
            var norm = FastContainer.Resolve<ISleepNormsFacade>().GetNormForDate(day);
            Choose(list, list.Items.Single(x => x.Id == norm.Id), LocalizedResources.Disable_Verb);
            // The list reloads its figures when it appears again.
            Assert.True(AppHost.Until(() => DaySleepBadge(day) == IndicatorColorType.NoIndicator));
        }

        /// <summary>The badge of the day sleep figure in the sleep list's statistics for that day, if shown.</summary>
        private static IndicatorColorType? DaySleepBadge(DateTime day)
        {
            AppHost.Wait(Shell.Current.GoToAsync("//tab_list/list"));
            var vm = (SleepListViewModel)AppHost.CurrentPage.BindingContext;
            // The first load shows no busy state: a day change before it ends is overwritten by today's rows.
            Assert.True(AppHost.Until(() => vm.IsInitCompleted));
            // The list keeps its date between visits, so it steps back a day only when it is not
            // already on the asked one. Only today and yesterday can be reached this way.
            Run(vm, vm.CurrentDate == day ? null : vm.PreviousDayCommand);
            // Null when the day has no day sleep figure or its value is not a time span.
            return (vm.SleepListItems.OfType<DaySleepStatistic>().SingleOrDefault()?.Value as StatisticTimeSpanValue)?.ColorType;
        }

        [Fact]
        public void NormEditorPrefillsAndRefusesEmptyEqualAndOverlappingRanges()
        {
            var list = OpenNorms(5);
            var norms = FastContainer.Resolve<ISleepNormRepository>();
            var editor = OpenEditor(list);
            // A new norm starts from the norm for the child's age: months 5-5, night 600-720 min
            // (10-12 h), day 180-240 min, 2-3 day sleeps.
            Assert.Equal((5, 5, 600, 720, 180, 240, 2, 3), (editor.MonthMin, editor.MonthMax, (int)editor.NightTimeMin.TotalMinutes,
                (int)editor.NightTimeMax.TotalMinutes, (int)editor.DayTimeMin.TotalMinutes, (int)editor.DayTimeMax.TotalMinutes, editor.DaySleepCountMin, editor.DaySleepCountMax));

            // Equal range: "Do nothing" keeps the editor open, "Update" overwrites the default.
            editor.NightTimeMax = TimeSpan.FromHours(13);
            Run(editor, editor.SaveCommand);
            Assert.Equal(LocalizedResources.Update, FormsHost.Alerts.Last().Buttons[0]);
            Assert.Same(editor, AppHost.CurrentPage.BindingContext);
            FormsHost.AlertAnswers.Enqueue(true);
            Run(editor, editor.SaveCommand);
            Assert.Empty(PopupNavigation.Instance.PopupStack);
            Assert.Equal(780, norms.GetAll().Single(x => x.MonthMin == 5).NightSleepDurationMax);
            // Update overwrote the five-month norm (780 min = 13 h) and added none.
            Assert.Equal(13, norms.GetAll().Length);

            editor = OpenEditor(list);
            editor.ResetNightTimeCommand.Execute(null);
            editor.ResetDayTimeCommand.Execute(null);
            editor.ResetWakeTimeCommand.Execute(null);
            editor.ResetDaySleepCountCommand.Execute(null);
            Run(editor, editor.SaveCommand);
            Assert.Equal(LocalizedResources.Norms_Editor_Error_Empty, PopupMessage());

            editor.NightTimeMin = TimeSpan.FromHours(10);
            // The upper month is raised first so the pair never passes through 30 above 5.
            editor.MonthMax = 40;
            editor.MonthMin = 30;
            Run(editor, editor.SaveCommand);
            // Only the text before the first placeholder is compared, since the message is filled
            // in with the clashing ranges.
            Assert.StartsWith(LocalizedResources.SleepNormsEditor_Error_Intersection.Split('{')[0], PopupMessage());

            editor.MonthMin = 37;
            Run(editor, editor.SaveCommand);
            var added = norms.GetAll().Single(x => x.MonthMin == 37);
            // Months 37-40 clash with no norm, so they are stored. A night range given only its
            // minimum is saved as 600-600.
            Assert.Equal((40, 600, 600), (added.MonthMax, added.NightSleepDurationMin, added.NightSleepDurationMax));
            // A null command only waits until the list is idle again.
            Run(list, null);
            Assert.Equal(added.Id, list.Items.Last().Id);
        }

        private static SleepNormsEditorViewModel OpenEditor(SleepNormsListViewModel list)
        {
            Run(list, list.AddNormCommand);
            return (SleepNormsEditorViewModel)AppHost.CurrentPage.BindingContext;
        }

        private static string PopupMessage()
        {
            // The popup's last label holds the message. Closing every popup keeps the next save's
            // popup the only one.
            var message = AppHost.Descendants(PopupNavigation.Instance.PopupStack.Single()).OfType<Label>().Last().Text;
            AppHost.Wait(PopupNavigation.Instance.PopAllAsync());
            return message;
        }

        /// <summary>The norm the sleep list takes its badges from today (null: no badges).</summary>
        private static SleepNormDb Badges()
        {
            return FastContainer.Resolve<ISleepNormsFacade>().GetNormForDate(DateTime.Today);
        }

        private static void Choose(SleepNormsListViewModel list, SleepNormItemViewModel row, string action)
        {
            row.Command.Execute(row);
            AppHost.Settle();
            // Child views inherit the item's binding context, so the same item turns up more than
            // once. Distinct folds the copies before the caption must match exactly one.
            var item = AppHost.Descendants(PopupNavigation.Instance.PopupStack.Last()).Select(x => x.BindingContext).OfType<BottomSheetItem>().Distinct().Single(x => x.Text == action);
            Run(list, item.Command, item.CommandParameter);
        }

        private static SleepNormsListViewModel OpenNorms(int months)
        {
            StartWithChild(months);
            return ShowNorms();
        }

        private static void StartWithChild(int months, params SleepItemDb[] sleeps)
        {
            AppHost.Start();
            // Data goes in after a first start, and the restart makes the app load with it.
            FastContainer.Resolve<IChildRepository>().AddOrUpdate(new ChildItemDb { Name = "Anna", IsSelected = true, Birthday = DateTime.Today.AddMonths(-months) });
            foreach (var sleep in sleeps)
                FastContainer.Resolve<ISleepRepository>().AddOrUpdate(sleep);
            AppHost.Restart();
        }

        private static SleepNormsListViewModel ShowNorms()
        {
            AppHost.Wait(Shell.Current.GoToAsync("//profiles"));
            var misc = (MiscViewModel)AppHost.CurrentPage.BindingContext;
            Run(misc, misc.GoToIndicatorsCommand);
            return (SleepNormsListViewModel)AppHost.CurrentPage.BindingContext;
        }

        /// <summary>Waits until the view model is idle, executes the command and waits until it is done.</summary>
        private static void Run(ViewModelBase vm, System.Windows.Input.ICommand command, object parameter = null)
        {
            bool Busy() => vm.InputTransparent || vm.IsAnimationVisible;
            // Waits up to 100 × 50 ms for the view model to be idle. Neither loop fails when it
            // runs out.
            for (var i = 0; i < 100 && Busy(); i++)
                AppHost.Settle(50);
            command?.Execute(parameter);
            // At least one settle runs after executing, since a command may turn busy only once it
            // is under way.
            for (var i = 0; i < 100 && (i == 0 || Busy()); i++)
                AppHost.Settle(50);
        }
    }
}
