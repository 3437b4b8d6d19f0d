/*
 * List row for the statistics header. It carries the title and two owner-supplied commands: one
 * switches between list and tile statistics, the other opens settings.
 */
using System.Windows.Input;
using GallaNix.Infrastructure.Settings;
using Xamarin.Core.Interfaces;
using Xamarin.Core.Models;

namespace GallaNix.Areas.SleepList.ViewModels.Items
{
    public sealed class StatsHeaderItemViewModel : IUiListItem
    {
        public string Header { get; }
        public ICommand ChangeModeCommand { get; }
        public ICommand GoToSettingsCommand { get; }
        public  bool IsFirst {get; set; }
        public  bool IsLast {get; set; }

        /// <summary>
        /// Read from the setting on every access with no change notification, so a binding only
        /// sees a new value when it reads the property again.
        /// </summary>
        public bool IsListSelected => !SleepListStatsSettings.ShowStatsAsTiles;

        public StatsHeaderItemViewModel(string header, ICommand changeModeCommand, ICommand goToSettingsCommand)
        {
            Header = header;
            ChangeModeCommand = changeModeCommand;
            GoToSettingsCommand = goToSettingsCommand;
        }
    }
}
