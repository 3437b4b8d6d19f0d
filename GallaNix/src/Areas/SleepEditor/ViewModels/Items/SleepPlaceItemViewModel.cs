using Xamarin.Core.Interfaces;
using Xamarin.Core.Models;

using GallaNix.DAL.Models.Sleeps;

namespace GallaNix.Areas.SleepEditor.ViewModels.Items
{
	public sealed class SleepPlaceItemViewModel : NotifyObject, IUiListItem, ISelectable
	{
		#region Private members

		private bool _isFirst;

		private bool _isLast;

		private bool _isSelected;

		#endregion

		#region Ctor

		/// <summary>
		/// Copies Id and Header once; later changes to the database row are not reflected here.
		/// </summary>
		public SleepPlaceItemViewModel(SleepPlaceDb innerItem)
		{
			Id     = innerItem.Id;
			Header = innerItem.Header;
		}

		#endregion

		#region Properties

		public int Id { get; }

		public string Header { get; }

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

		/// <summary>
		/// Sets the field directly and always raises IsSelected, even when the value is unchanged,
		/// so bindings refresh.
		/// </summary>
		public void SetSelected(bool isSelected)
		{
			_isSelected = isSelected;
			OnPropertyChanged(nameof(IsSelected));
		}

		public bool IsSelected
		{
			get => _isSelected;

			set => SetProperty(ref _isSelected, value);
		}

		#endregion
	}
}
