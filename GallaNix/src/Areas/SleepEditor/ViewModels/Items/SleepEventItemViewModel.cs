using System;
using System.Windows.Input;

using Xamarin.Core.Interfaces;
using Xamarin.Core.Models;

using GallaNix.DAL.Models.Events;

using GallaNix.Resources;

using NodaTime;

namespace GallaNix.Areas.SleepEditor.ViewModels.Items
{
	public sealed class SleepEventItemViewModel : NotifyObject, IUiListItem
	{
		#region Private members

		private bool _isFirst;

		private bool _isLast;

		private ItemType _itemType;

		private string _presentationId;

		#endregion

		#region Ctor

		public SleepEventItemViewModel(SleepFoodDb foodItem, DateTime currentDate, ICommand command)
		{
			InnerItem = foodItem;
			CurrentDate = currentDate;
			Command = command;

			// New items start as Unchanged; callers set another ItemType when the event is edited.
			ItemType = ItemType.Unchanged;
		}

		#endregion

		#region Properties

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

		public SleepFoodDb InnerItem { get; }

		/// <summary>
		/// Formats the start time with the current culture, e.g. "07:45, 12 March"; month names
		/// follow the device language.
		/// </summary>
		public string DateString => InnerItem.StartDate.ToString("HH:mm, dd MMMM");

		public string Comment => InnerItem.Comment;

		public DateTime CurrentDate { get; }

		public ItemType ItemType
		{
			get => _itemType;
			set => SetProperty(ref _itemType, value);
		}

		public ICommand Command { get; }

		/// <summary>
		/// Created lazily on first read and then kept, so the id stays stable for this instance; a
		/// new instance made from the same item gets a different id.
		/// </summary>
		public string PresentationId => _presentationId ??= Guid.NewGuid().ToString();

		/// <summary>
		/// Only SleepBreak and Food get their own label; any other event type shows the generic
		/// event text.
		/// </summary>
		public string EventType => InnerItem.Type switch
		{
			SleepEventType.SleepBreak => LocalizedResources.SleepBreak,
			SleepEventType.Food       => LocalizedResources.Food,
			_                         => LocalizedResources.Event
		};

		#endregion
	}
}
