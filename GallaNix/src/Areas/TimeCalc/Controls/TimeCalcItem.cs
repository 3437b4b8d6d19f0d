using System;
using System.Windows.Input;
using GallaNix.Resources;
using GallaNix.Infrastructure.Helpers;
using Xamarin.Core.Interfaces;
using Xamarin.Core.Models;
using Xamarin.Forms;

namespace GallaNix.Areas.TimeCalc.Controls
{
    public sealed class TimeCalcItem : NotifyObject, IUiListItem
    {
        private bool _isFirst;
        private bool _isLast;
        private TimeSpan? _time;

        public bool IsFirst
        {
            get => _isFirst;
            set => SetProperty(ref _isFirst, value);
        }

        public bool IsLast
        {
            get => _isLast;
            set => SetProperty(ref _isLast, value);
        }

        public TimeSpan? Time
        {
            get => _time;
            set
            {
                SetProperty(ref _time, value);
                // TimeString has no setter or backing field, so it must be raised here by hand;
                // without it the label keeps showing the old duration after Time changes.
                OnPropertyChanged(nameof(TimeString));
            }
        }

        public FormattedString TimeString
        {
            get
            {
                // A null Time shows the localized not-specified text in secondary style instead of
                // a duration.
                return !Time.HasValue ? StringHelper.GetSecondaryFormattedString(LocalizedResources.Common_NotSpecified) : StringHelper.GetPrimaryFormattedTime(Time.Value);
            }
        }

        /// <summary>
        /// New rows start as additions until toggled.
        /// </summary>
        private bool _isAddition = true;
        public bool IsAddition
        {
            get { return _isAddition; }
            set { SetProperty(ref _isAddition, value); }
        }

        public ICommand TapCommand { get; set; }

        /// <summary>
        /// Each read builds a new Command instance; the toggle it runs is stateless, so this only
        /// costs an allocation per binding.
        /// </summary>
        public ICommand ChangeOperationCommand => new Command(OnChangeOperation);

        private void OnChangeOperation()
        {
            IsAddition = !IsAddition;
        }
    }
}
