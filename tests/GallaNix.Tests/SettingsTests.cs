using System;
using System.Linq;
using Android.StandIn;
using GallaNix.Areas.Additional.ViewModels;
using GallaNix.Areas.Settings.ViewModels;
using GallaNix.DAL.Models.Children;
using GallaNix.DAL.Repositories;
using GallaNix.Infrastructure.Settings;
using GallaNix.Models.Enums;
using Xamarin.Core.Infrastructure.Container;
using Xamarin.Forms;
using Xunit;

namespace GallaNix.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void AppearanceLightDarkByTimeAndSystem()
        {
            var main = OpenMainSettings();
            main.GoToAppearanceSettingsCommand.Execute(null);
            AppHost.Settle();
            var vm = (AppearanceSettingsViewModel)AppHost.CurrentPage.BindingContext;

            Select(vm, ThemeEnum.Dark);
            Assert.Equal(OSAppTheme.Dark, Application.Current.UserAppTheme);
            Select(vm, ThemeEnum.Light);
            Assert.Equal(OSAppTheme.Light, Application.Current.UserAppTheme);
            Assert.Equal(ThemeEnum.Light, AppSettings.CurrentTheme);

            Select(vm, ThemeEnum.Manual);
            vm.DarkModeStart = new TimeSpan(21, 0, 0);
            vm.DarkModeEnd = new TimeSpan(7, 0, 0);
            var now = DateTime.Now.TimeOfDay;
            Assert.Equal(now >= vm.DarkModeStart || now <= vm.DarkModeEnd ? OSAppTheme.Dark : OSAppTheme.Light, Application.Current.UserAppTheme);

            // The clock moves past the dark period's end (its bounds move to before now): the minute tick turns it light.
            AppSettings.DarkModeStart = new TimeSpan(23, 59, 59).ToString("c");
            AppSettings.DarkModeEnd = TimeSpan.Zero.ToString("c");
            FormsHost.FireTimers();
            Assert.Equal(DateTime.Now.TimeOfDay > TimeSpan.Zero ? OSAppTheme.Light : OSAppTheme.Dark, Application.Current.UserAppTheme);
            AppSettings.DarkModeStart = TimeSpan.Zero.ToString("c");
            FormsHost.FireTimers();
            Assert.Equal(OSAppTheme.Dark, Application.Current.UserAppTheme);

            FormsHost.RequestedTheme = OSAppTheme.Dark;
            Select(vm, ThemeEnum.Auto);
            Assert.Equal(OSAppTheme.Dark, Application.Current.UserAppTheme);
            var activity = AndroidHost.CurrentActivity;
            activity.PerformPause();
            activity.PerformStop();
            FormsHost.RequestedTheme = OSAppTheme.Light;
            activity.PerformStart();
            activity.PerformResume();
            Assert.Equal(OSAppTheme.Light, Application.Current.UserAppTheme);

            AppHost.Restart();
            Assert.Equal(ThemeEnum.Auto, AppSettings.CurrentTheme);
        }

        private static void Select(AppearanceSettingsViewModel vm, ThemeEnum theme)
        {
            vm.SelectItemCommand.Execute(vm.Items.Single(i => i.Id == (int)theme));
        }

        private static MainSettingsViewModel OpenMainSettings()
        {
            AppHost.Start();
            FastContainer.Resolve<IChildRepository>().AddOrUpdate(new ChildItemDb { Name = "Anna", IsSelected = true, Birthday = DateTime.Today.AddMonths(-6) });
            AppHost.Restart();
            Shell.Current.GoToAsync("//profiles").Wait();
            AppHost.Settle();
            ((MiscViewModel)AppHost.CurrentPage.BindingContext).GoToSettingsCommand.Execute(null);
            AppHost.Settle();
            return (MainSettingsViewModel)AppHost.CurrentPage.BindingContext;
        }
    }
}
