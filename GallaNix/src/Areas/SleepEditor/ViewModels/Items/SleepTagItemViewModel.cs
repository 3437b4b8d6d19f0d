using System.Windows.Input;

using Xamarin.Core.Interfaces;
using Xamarin.Core.Models;

using GallaNix.DAL.Models.Sleeps;

namespace GallaNix.Areas.SleepEditor.ViewModels.Items
{
	public sealed class SleepTagItemViewModel : NotifyObject, IUiListItem
	{
		#region Private members

		private bool _isFirst;

		private bool _isLast;

		/// <summary>
		/// Properties read through to the tag on each access, so changes to it show up on the next
		/// read but raise no change notification.
		/// </summary>
		private readonly SleepTagDb _innerItem;

		#endregion

		#region Ctor

		public SleepTagItemViewModel(SleepTagDb tag, ICommand command)
		{
			_innerItem = tag;
			Command    = command;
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

		public int Id => _innerItem.Id;

		public string Header => _innerItem.Header;

		public int Type => _innerItem.Type;

		public ICommand Command { get; }

		public int Order => _innerItem.Order;

		#endregion
	}
}
