using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using Android.StandIn;
using ClosedXML.Excel;
using GallaNix.Areas.Additional.ViewModels;
using GallaNix.Areas.Backup.ViewModels;
using GallaNix.Areas.Dialogs;
using GallaNix.Areas.SleepList.ViewModels;
using GallaNix.DAL.Models.Children;
using GallaNix.DAL.Models.Events;
using GallaNix.DAL.Models.Norms;
using GallaNix.DAL.Models.Sleeps;
using GallaNix.DAL.Repositories;
using GallaNix.Infrastructure.Settings;
using Rg.Plugins.Popup.Services;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Core.Infrastructure.Container;
using Xamarin.Essentials;
using Xamarin.Essentials.StandIn;
using Xamarin.Forms;
using Xunit;

namespace GallaNix.Tests
{
    /// <summary>Local backup, cloud backup (iOS handlers only) and the Excel report.</summary>
    public class BackupAndReportTests
    {
        /// <summary>
        /// The backup holds a night sleep, its tag relation and a feeding. The sleep is then
        /// removed, so only the file can bring it back, still linked to the same tag and child.
        /// </summary>
        [Fact]
        public void SharedBackupLoadedFromFileBringsBackADeletedSleepWithItsTagsAndEvents()
        {
            var childId = StartWithChild();
            var sleeps = FastContainer.Resolve<ISleepRepository>();
            var tags = FastContainer.Resolve<ISleepTagRepository>();
            var relations = FastContainer.Resolve<ISleepRelationsRepository>();
            var events = FastContainer.Resolve<IEventsRepository>();
            var sleep = new SleepItemDb { ChildId = childId, StartTime = DateTime.Today.AddHours(-3), EndTime = DateTime.Today.AddHours(-1), IsNight = true };
            sleeps.AddOrUpdate(sleep);
            var tag = new SleepTagDb { Header = "teething" };
            tags.AddOrUpdate(tag);
            relations.Add(new SleepToSleepTagRelationDb { SleepId = sleep.Id, TagId = tag.Id });
            events.AddOrUpdate(new SleepFoodDb { ChildId = childId, SleepId = sleep.Id, Type = 1, StartDate = DateTime.Today.AddHours(-2) });

            var backup = OpenBackup();
            Run(backup.ShareBackupCommand);
            var file = EssentialsHost.Shares.Single().File.FullPath;
            Assert.EndsWith(".txt", file);

            // The setting is flipped after the share, so the last assertion proves the load writes
            // back the value saved in the file.
            var showTags = AppSettings.ShowTags;
            AppSettings.ShowTags = !showTags;
            // The tag row and the feeding stay in the database. The Single calls below fail if the
            // load leaves them doubled beside restored copies.
            sleeps.Remove(sleep.Id);
            relations.RemoveForSleep(sleep.Id);
            // The picker returns the shared file, and the queued true confirms the load prompt.
            EssentialsHost.FilesToPick.Enqueue(file);
            FormsHost.AlertAnswers.Enqueue(true);
            Run(backup.LoadFromFileCommand);

            // The prompt names the backup's day, which here is today.
            Assert.Contains(DateTime.Now.ToString("dd MMMM"), FormsHost.Alerts.Last().Message);
            // Ids may change on restore, so the sleep is matched by its start time, and its linked
            // rows through its new id.
            var back = sleeps.GetAll().Single();
            Assert.Equal(DateTime.Today.AddHours(-3), back.StartTime);
            Assert.Equal("teething", tags.GetById(relations.GetRelationsForSleep(back.Id).Single().TagId).Header);
            Assert.Equal(back.ChildId, events.GetEventsBySleep(back.Id).Single().ChildId);
            Assert.Equal(showTags, AppSettings.ShowTags);
        }

        /// <summary>
        /// Two children, a custom place, an added norm and a deleted norm make a state no fresh
        /// start has. Equality after loading shows the file, not seeding, filled each table.
        /// </summary>
        [Fact]
        public void BackupLoadedOnANewInstallBringsBackEveryRowWithItsRelations()
        {
            var anna = StartWithChild();
            var boris = new ChildItemDb { Name = "Boris", Birthday = DateTime.Today.AddMonths(-2) };
            FastContainer.Resolve<IChildRepository>().AddOrUpdate(boris);
            var tag = new SleepTagDb { Header = "teething" };
            FastContainer.Resolve<ISleepTagRepository>().AddOrUpdate(tag);
            var pram = new SleepPlaceDb { Header = "Pram" };
            FastContainer.Resolve<ISleepPlaceRepository>().AddOrUpdate(pram, false);
            // Adding the 36-48 norm and deleting norm 1 leave a norm set unlike a fresh start's.
            FastContainer.Resolve<ISleepNormRepository>().AddOrUpdate(new SleepNormDb { MonthMin = 36, MonthMax = 48 });
            FastContainer.Resolve<ISleepNormRepository>().Delete(1);
            // Headers and ranges are sorted, so the check ignores the ids and row order a restore
            // may change.
            string PlacesAndNorms() => string.Join(",", FastContainer.Resolve<ISleepPlaceRepository>().GetAll().Select(x => x.Header).OrderBy(x => x))
                + string.Join(",", FastContainer.Resolve<ISleepNormRepository>().GetAll().Select(x => $"{x.MonthMin}-{x.MonthMax}").OrderBy(x => x));
            var placesAndNorms = PlacesAndNorms();
            // Hours 10 and 13 of yesterday tell the two children's sleeps apart after restore.
            foreach (var (child, hour) in new[] { (anna, 10), (boris.Id, 13) })
            {
                var sleep = new SleepItemDb { ChildId = child, StartTime = DateTime.Today.AddHours(hour - 24), EndTime = DateTime.Today.AddHours(hour - 23), Place = pram.Id };
                FastContainer.Resolve<ISleepRepository>().AddOrUpdate(sleep);
                FastContainer.Resolve<IEventsRepository>().AddOrUpdate(new SleepFoodDb { ChildId = child, SleepId = sleep.Id, Type = 1, StartDate = sleep.StartTime.AddMinutes(30) });
                FastContainer.Resolve<ISleepRelationsRepository>().Add(new SleepToSleepTagRelationDb { SleepId = sleep.Id, TagId = tag.Id });
            }

            Run(OpenBackup().ShareBackupCommand);
            var file = EssentialsHost.Shares.Single().File.FullPath;
            // Starting over stands for the new install. Its own Anna is not among the two children
            // expected below.
            StartWithChild();
            EssentialsHost.FilesToPick.Enqueue(file);
            FormsHost.AlertAnswers.Enqueue(true);
            Run(OpenBackup().LoadFromFileCommand);

            var tags = FastContainer.Resolve<ISleepTagRepository>().GetAll();
            Assert.Equal(placesAndNorms, PlacesAndNorms());
            // Three tags means "teething" plus those present from the start, each only once.
            Assert.Equal(3, tags.Length);
            Assert.Contains(tags, x => x.Header == "teething");
            var restored = FastContainer.Resolve<IChildRepository>().GetAll().Select(child =>
            {
                var sleep = FastContainer.Resolve<ISleepRepository>().GetAll().Single(x => x.ChildId == child.Id);
                var feeding = FastContainer.Resolve<IEventsRepository>().GetEventsBySleep(sleep.Id).Single();
                var tagId = FastContainer.Resolve<ISleepRelationsRepository>().GetRelationsForSleep(sleep.Id).Single().TagId;
                // The place is found from the restored sleep, so its reference must point at the
                // restored place.
                var place = FastContainer.Resolve<ISleepPlaceRepository>().GetById(sleep.Place.Value).Header;
                // The feeding must carry the restored child's id.
                return (child.Name, sleep.StartTime.Hour, place, feeding.ChildId == child.Id, tags.Single(x => x.Id == tagId).Header);
            });
            // Sorted by name, since the repository's order is not part of the check.
            Assert.Equal(new[] { ("Anna", 10, "Pram", true, "teething"), ("Boris", 13, "Pram", true, "teething") }, restored.OrderBy(x => x.Name));
        }

        /// <summary>
        /// A .json file is refused by its extension. A .txt holding JSON null is read and found
        /// empty. No alert answer is queued, because each error shows before any confirmation.
        /// </summary>
        [Theory]
        [InlineData("copy.json", "{}", "Backup_Error_LoadCopyExtension")]
        [InlineData("copy.txt", "null", "Backup_Error_EmptyCopy")]
        public void LoadFromAFileThatIsNotABackupGivesItsMessage(string name, string text, string messageKey)
        {
            StartWithChild();
            var file = Path.Combine(FileSystem.CacheDirectory, name);
            Directory.CreateDirectory(FileSystem.CacheDirectory);
            File.WriteAllText(file, text);
            EssentialsHost.FilesToPick.Enqueue(file);

            Run(OpenBackup().LoadFromFileCommand);

            var message = PopupNavigation.Instance.PopupStack.Last().FindByName<Label>("lblMessage").Text;
            // The expected text is read from the resource property named by the key, so it follows
            // the current culture.
            Assert.Equal(typeof(GallaNix.Resources.LocalizedResources).GetProperty(messageKey).GetValue(null), message);
        }

        [Fact]
        public void ExcelReportOverTwoDaysHasALabelColumnAndADayColumnWithSleepsWakesSumsAndNightEvents()
        {
            var childId = StartWithChild();
            var d = DateTime.Today.AddDays(-2);
            var sleeps = FastContainer.Resolve<ISleepRepository>();
            void Add(double from, double to, bool night) => sleeps.AddOrUpdate(new SleepItemDb { ChildId = childId, StartTime = d.AddHours(from), EndTime = d.AddHours(to), IsNight = night });
            // Hours count from d. -3 to 6 is the night ending on d at 06:00. 20 to 30.5 runs from
            // 20:00 on d to 06:30 on d+1. 45 to 54 ends on d+2.
            Add(-3, 6, true);
            Add(10, 11.5, false);
            Add(14, 15, false);
            Add(20, 30.5, true);
            Add(33, 34.5, false);
            Add(45, 54, true);
            var night = sleeps.GetAll().Single(x => x.StartTime == d.AddHours(20));
            // One event of type 0 and one of type 1 inside the night give the single night waking
            // and night feeding counted for d.
            foreach (var type in new[] { 0, 1 })
                FastContainer.Resolve<IEventsRepository>().AddOrUpdate(new SleepFoodDb { ChildId = childId, SleepId = night.Id, Type = type, StartDate = d.AddHours(23) });
            // Restarting makes the sleep list load the rows written straight to the repositories.
            AppHost.Restart();

            Run(((SleepListViewModel)AppHost.CurrentPage.BindingContext).GoToExcelReportCommand);
            var report = (ExcelReportDialogViewModel)PopupNavigation.Instance.PopupStack.OfType<ExcelReportDialog>().Single().BindingContext;
            report.StartDate = d;
            report.EndDate = d.AddDays(1);
            report.WithStartTime = true;
            Run(report.GenerateReportCommand);

            using var book = new XLWorkbook(EssentialsHost.Shares.Single().File.FullPath);
            // Four cells per row: the label, two day columns, and an empty fourth that shows no
            // extra day was added.
            var rows = book.Worksheets.Single().RowsUsed()
                .Select(r => string.Join(" | ", r.Cells(1, 4).Select(Text))).ToArray();
            // For d, wake is 4:00 + 2:30 + 5:00 = 11:30, and sleep is 2:30 + 10:30 = 13:00. Total
            // 24:30 runs from the 06:00 wake-up to 06:30 the next morning. The d+1 night ends past
            // the range yet stays in d+1's column.
            Assert.Equal(new[]
            {
                $"Date | {d:dd.MM.yy} | {d.AddDays(1):dd.MM.yy} | ",
                "Wake-up time | 06:00 | 06:30 | ",
                "Wake | 04:00  /06:00-10:00/ | 02:30  /06:30-09:00/ | ",
                "Day sleep 1 | 01:30  /10:00-11:30/ | 01:30  /09:00-10:30/ | ",
                "Wake | 02:30  /11:30-14:00/ | 10:30  /10:30-21:00/ | ",
                "Day sleep 2 | 01:00  /14:00-15:00/ |  | ",
                "Wake | 05:00  /15:00-20:00/ |  | ",
                "Night sleep 1 | 10:30  /20:00-06:30/ | 09:00  /21:00-06:00/ | ",
                "Night sleep start | 20:00 | 21:00 | ",
                "Sum |  |  | ",
                "Day sleep | 02:30 | 01:30 | ",
                "Night sleep | 10:30 | 09:00 | ",
                "Day sleep+Night sleep | 13:00 | 10:30 | ",
                "Wake | 11:30 | 13:00 | ",
                "Total | 24:30 | 23:30 | ",
                "Night wakings | 1 |  | ",
                "Night feedings | 1 |  | ",
            }, rows);
        }

        [Fact]
        public void ADayWithoutAPreviousNightKeepsItsFirstNapAndWithoutStartTimesCellsHoldDurations()
        {
            var childId = StartWithChild();
            var d = DateTime.Today.AddDays(-2);
            FastContainer.Resolve<ISleepRepository>().AddOrUpdate(new SleepItemDb { ChildId = childId, StartTime = d.AddHours(10), EndTime = d.AddHours(11), IsNight = false });
            FastContainer.Resolve<ISleepRepository>().AddOrUpdate(new SleepItemDb { ChildId = childId, StartTime = d.AddHours(13), EndTime = d.AddHours(15), IsNight = false });
            AppHost.Restart();

            Run(((SleepListViewModel)AppHost.CurrentPage.BindingContext).GoToExcelReportCommand);
            var report = (ExcelReportDialogViewModel)PopupNavigation.Instance.PopupStack.OfType<ExcelReportDialog>().Single().BindingContext;
            // A one-day range.
            report.StartDate = report.EndDate = d;
            report.WithStartTime = false;
            Run(report.GenerateReportCommand);

            using var book = new XLWorkbook(EssentialsHost.Shares.Single().File.FullPath);
            var rows = book.Worksheets.Single().RowsUsed().Select(r => string.Join(" | ", r.Cells(1, 2).Select(Text))).ToArray();
            // With no night before d, the first Wake has no start and stays empty, while the nap
            // still gets its row. Without start times the cells hold bare durations: 11:00 to
            // 13:00 gives 02:00.
            Assert.Equal(new[] { "Wake | ", "Day sleep 1 | 01:00", "Wake | 02:00", "Day sleep 2 | 02:00" }, rows.Skip(2).Take(4));
        }

        [Fact]
        public void ExcelReportsDefaultPeriodRunsFromTheFirstSleepsDayToTodayAndANightWithoutNapsGetsItsOwnRow()
        {
            var childId = StartWithChild();
            // 20.75 h puts the only sleep at 20:45 three days back, ending at 05:45 the next day.
            var first = DateTime.Today.AddDays(-3).AddHours(20.75);
            FastContainer.Resolve<ISleepRepository>().AddOrUpdate(new SleepItemDb { ChildId = childId, StartTime = first, EndTime = first.AddHours(9), IsNight = true });
            AppHost.Restart();

            Run(((SleepListViewModel)AppHost.CurrentPage.BindingContext).GoToExcelReportCommand);
            // No dates are set, so the dialog's own defaults decide the period.
            Run(((ExcelReportDialogViewModel)PopupNavigation.Instance.PopupStack.OfType<ExcelReportDialog>().Single().BindingContext).GenerateReportCommand);

            using var book = new XLWorkbook(EssentialsHost.Shares.Single().File.FullPath);
            var header = book.Worksheets.Single().Row(1).CellsUsed().Skip(1).Select(Text);
            // Four columns, from the first sleep's day through today.
            Assert.Equal(Enumerable.Range(0, 4).Select(i => first.Date.AddDays(i).ToString("dd.MM.yy")), header);
            var rows = book.Worksheets.Single().RowsUsed().Select(r => string.Join(" | ", r.Cells(1, 3).Select(Text)));
            // The night sits in its start day's column, and its end gives the next day's wake-up
            // time.
            Assert.Equal(new[] { "Wake-up time |  | 05:45", "Wake |  | ", "Night sleep 1 | 09:00 | " }, rows.Skip(1).Take(3));
        }

        [Fact]
        public void RestoredTagsKeepTheirOrder()
        {
            StartWithChild();
            var tags = FastContainer.Resolve<ISleepTagRepository>();
            tags.AddOrUpdate(new SleepTagDb { Header = "teething" });
            // Orders 3, 1, 2 go to the tags by ascending id, so sorting by Order differs from
            // insertion order. A restore that renumbered Order would fail.
            foreach (var (tag, place) in tags.GetAll().OrderBy(t => t.Id).Zip(new[] { 3, 1, 2 }))
            {
                tag.Order = place;
                tags.AddOrUpdate(tag);
            }
            var order = string.Join(",", tags.GetAll().OrderBy(t => t.Order).Select(t => t.Header));

            var backup = OpenBackup();
            Run(backup.ShareBackupCommand);
            EssentialsHost.FilesToPick.Enqueue(EssentialsHost.Shares.Single().File.FullPath);
            FormsHost.AlertAnswers.Enqueue(true);
            Run(backup.LoadFromFileCommand);
            Assert.Equal(order, string.Join(",", tags.GetAll().OrderBy(t => t.Order).Select(t => t.Header)));
        }

        /// <summary>A cell as the sheet shows it: ClosedXML reads "06:00" back as a time, "11.12.26" as a date.</summary>
        private static string Text(IXLCell cell)
        {
            // A time-only value comes back as a DateTime on Excel's 1899 base date. A year below
            // 1900 therefore marks a time, and anything later a date.
            return cell.DataType != XLDataType.DateTime ? cell.GetString()
                : cell.GetDateTime().ToString(cell.GetDateTime().Year < 1900 ? "HH:mm" : "dd.MM.yy");
        }

        private static int StartWithChild()
        {
            // The child is written between the first start and a restart, so the app opens with a
            // selected child. Its id is read back because the repository assigns it.
            AppHost.Start();
            FastContainer.Resolve<IChildRepository>().AddOrUpdate(new ChildItemDb { Name = "Anna", IsSelected = true, Birthday = DateTime.Today.AddMonths(-7) });
            AppHost.Restart();
            return FastContainer.Resolve<IChildRepository>().FindSelected().Id;
        }

        private static BackupViewModel OpenBackup()
        {
            AppHost.Wait(Shell.Current.GoToAsync("//profiles"));
            var misc = (MiscViewModel)AppHost.CurrentPage.BindingContext;
            // The backup command runs only once the tab has finished its init, waiting up to 5000
            // ms.
            AppHost.Until(() => misc.IsInitCompleted, 5000);
            Run(misc.GoToBackupCommand);
            return (BackupViewModel)AppHost.CurrentPage.BindingContext;
        }

        /// <summary>Runs a bound command to its end (an AsyncCommand's task), then lets queued work finish.</summary>
        private static void Run(ICommand command)
        {
            if (command is AsyncCommand async)
                AppHost.Wait(async.ExecuteAsync());
            else
                command.Execute(null);
            AppHost.Settle();
        }
    }
}
