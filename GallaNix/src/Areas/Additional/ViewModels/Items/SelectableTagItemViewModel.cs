/*
 * Selectable row for a sleep tag, holding a selection flag and a command that the owner supplies.
 * Alongside the flag it exposes derived booleans that split the selected state by the tag's Type
 * value, so views can bind a different look to each case without converters.
 */
using System;
using System.Windows.Input;

using Xamarin.Core.Interfaces;
using Xamarin.Core.Models;

using GallaNix.DAL.Models.Sleeps;

namespace GallaNix.Areas.Additional.ViewModels.Items
{
	public class SelectableTagItemViewModel : NotifyObject, IUiListItem
	{
        private Boolean _isFirst;
        private Boolean _isLast;

        public Boolean IsFirst
        {
            get { return _isFirst; }
            set { SetProperty(ref _isFirst, value); }
        }

        public Boolean IsLast
        {
            get { return _isLast; }
            set { SetProperty(ref _isLast, value); }
        }

		/// <summary>
		/// Kept private and read-only, so the row shows the tag as passed in and exposes only id,
		/// header and type.
		/// </summary>
		private readonly SleepTagDb _innerItem;

		public SelectableTagItemViewModel(SleepTagDb tag, ICommand selectCommand)
		{
			_innerItem = tag;
            
            SelectCommand = selectCommand;
		}

        public Int32 Id { get { return _innerItem.Id; } }
        
		public String Header { get { return _innerItem.Header; } }
        
        public Int32 Type { get { return _innerItem.Type; } }

        public ICommand SelectCommand { get; }

        private Boolean _isSelected;
        public Boolean IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Each derived flag depends on IsSelected, so all four are raised on every set;
                // otherwise views bound to them would not update.
                SetProperty(ref _isSelected, value);

                OnPropertyChanged(nameof(IsNotSelected));
                OnPropertyChanged(nameof(IsNormalSelected));
                OnPropertyChanged(nameof(IsPositiveSelected));
                OnPropertyChanged(nameof(IsNegativeSelected));
            }
        }

        public Boolean IsNotSelected { get { return !IsSelected; } }
        
        /// <summary>
        /// When selected, exactly one of the three typed flags is true if Type is 0, 1 or 2; for
        /// any other Type all three stay false while IsNotSelected is also false.
        /// </summary>
        public Boolean IsNormalSelected { get { return IsSelected && Type == 0; } }

        public Boolean IsPositiveSelected { get { return IsSelected && Type == 1; } }
        
        public Boolean IsNegativeSelected { get { return IsSelected && Type == 2; } }
    }
}
