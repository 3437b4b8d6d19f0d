/*
 * List item wrapping a stored sleep-tag record for the tag dictionary screen, exposing its id,
 * header, order and type. It supports edit and remove commands and drag-and-drop reordering, and
 * these commands are assigned after construction. Dragging is allowed only while the parent list
 * is neither scrolling nor being swiped.
 */
using System;
using System.Windows.Input;

using Xamarin.Core.Interfaces;
using Xamarin.Core.Models;

using GallaNix.DAL.Models.Sleeps;

using XamarinForms.Core.Infrastructure.Interfaces;

namespace GallaNix.Areas.Additional.ViewModels.Items
{
	public sealed class KbTagItemViewModel : NotifyObject, IUiListItem, IDraggableItem
	{
	    private Boolean _isFirst;
        private Boolean _isLast;
	    private Boolean _isParentScrolledOrSwiped;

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

	    public ICommand DragStartingCommand { get; set; }
	    public ICommand DropCompletedCommand { get; set; }
		
	    public ICommand DropCommand { get; set; }
	    public ICommand DragOverCommand { get; set; }

	    /// <summary>
	    /// Derived from IsParentScrolledOrSwiped, so a drag can't start or land while the list is
	    /// moving.
	    /// </summary>
	    public Boolean AllowDrop { get { return !IsParentScrolledOrSwiped; } }
	    public Boolean CanDrag { get { return !IsParentScrolledOrSwiped; } }

	    public KbTagItemViewModel(SleepTagDb innerItem)
		{
			InnerItem = innerItem;
		}

        public SleepTagDb InnerItem { get; }

		public Int32 Id { get { return InnerItem.Id; } }
        
		public String Header { get { return InnerItem.Header; } }
        
        /// <summary>
        /// Read straight from the record, so it shows the stored order, not the item's current
        /// position in a list being reordered.
        /// </summary>
        public Int32 Order { get { return InnerItem.Order; } }
        
        public Int32 Type { get { return InnerItem.Type; } }

        public ICommand EditCommand { get; set; }
        
        public ICommand RemoveCommand { get; set; }

	    public Boolean IsParentScrolledOrSwiped
	    {
	        get { return _isParentScrolledOrSwiped; }
	        set
	        {
	            // Raising the two derived properties after the setter keeps bound drag behaviour
	            // in step with the scroll or swipe state.
	            SetProperty(ref _isParentScrolledOrSwiped, value);

	            OnPropertyChanged(nameof(AllowDrop));
	            OnPropertyChanged(nameof(CanDrag));
	        }
	    }
	}
}
