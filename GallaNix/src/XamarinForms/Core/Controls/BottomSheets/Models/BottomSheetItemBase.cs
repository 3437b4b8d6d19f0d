using System.Windows.Input;
using Xamarin.Core.Interfaces;
using Xamarin.Core.Models;

namespace XamarinForms.Core.Controls.BottomSheets.Models
{
    /// <summary>
    /// An entry of a bottom sheet; tapping it runs Command with CommandParameter. Secondary
    /// items are shown after a separator.
    /// </summary>
    public abstract class BottomSheetItemBase : NotifyObject, IUiListItem
    {
        private bool _isFirst;
        private bool _isLast;

        public bool IsSecondary { get; set; }

        public ICommand Command { get; set; }

        public object CommandParameter { get; set; }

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
    }
}
