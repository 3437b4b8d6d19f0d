/*
 * Represents a selectable language list row that wraps a CultureInfo and shows its native name. It
 * keeps first, last and selected flags, each of which raises change notifications.
 */
using System.Globalization;
using Xamarin.Core.Interfaces;
using Xamarin.Core.Models;

namespace GallaNix.Areas.Backup.ViewModels.Items
{
    public sealed class LanguageSettingsItemViewModel : NotifyObject, IUiListItem, ISelectable
    {
        private bool _isFirst;
        private bool _isLast;
        private bool _isSelected;

        public LanguageSettingsItemViewModel(
            int id,
            CultureInfo culture,
            bool isSelected = false)
        {
            Id = id;
            Culture = culture;
            // This goes through the property setter rather than the field.
            IsSelected = isSelected;
        }

        public CultureInfo Culture { get; }

        /// <summary>
        /// Follows Culture.NativeName, so a German culture shows "Deutsch".
        /// </summary>
        public string Header => Culture.NativeName;

        public int Id { get; }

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

        #region ISelectable Members

        /// <summary>
        /// Writes the field directly and always raises IsSelected, even when the value has not
        /// changed.
        /// </summary>
        public void SetSelected(bool isSelected)
        {
            _isSelected = isSelected;
            OnPropertyChanged(nameof(IsSelected));
        }

        #endregion
    }
}
