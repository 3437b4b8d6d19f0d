/*
 * Represents one cloud backup in the list: its index, its creation time formatted for display, and
 * a command assigned later by the screen.
 */
using System;
using System.Windows.Input;
using Xamarin.Core.Interfaces;
using Xamarin.Core.Models;

namespace GallaNix.Areas.Backup.ViewModels.Items
{
    public sealed class BackupCloudItemViewModel : NotifyObject, IUiListItem
    {
        private bool _isLast;

        public BackupCloudItemViewModel(int index, DateTime creationDate)
        {
            Index = index;

            // Both strings are formatted once, from local time, in the current culture; HH is
            // 24-hour, so 18:07 stays 18:07. CreationDate keeps the value as passed in, for
            // sorting.
            var date = creationDate.ToLocalTime();

            DateString = date.ToShortDateString();
            TimeString = date.ToString("HH:mm");

            CreationDate = creationDate;
        }

        public int Index { get; }

        /// <summary>
        /// Unlike IsLast, setting IsFirst raises no change notification.
        /// </summary>
        public bool IsFirst { get; set; }

        public bool IsLast
        {
            get => _isLast;
            set => SetProperty(ref _isLast, value);
        }

        public string DateString { get; }

        public string TimeString { get; }

        public DateTime CreationDate { get; }

        public ICommand Command { get; set; }
    }
}
