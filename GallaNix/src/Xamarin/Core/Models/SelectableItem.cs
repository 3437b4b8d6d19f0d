using Xamarin.Core.Interfaces;

namespace Xamarin.Core.Models
{
    public class SelectableItem : NotifyObject, ISelectable, IUiListItem
    {
        private bool _isSelected;
        private bool _isFirst;
        private bool _isLast;

        public SelectableItem(int id, string header, bool isSelected)
        {
            Id = id;
            Header = header;
            _isSelected = isSelected;
        }

        public int Id { get; }

        public string Header { get; }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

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

        public void SetSelected(bool isSelected)
        {
            _isSelected = isSelected;
            OnPropertyChanged(nameof(IsSelected));
        }
    }
}
