using Xamarin.Core.Models;

namespace XamarinForms.Core.Controls.Tabs
{
    /// <summary>
    /// One tab of a TabControl; TabControl sets IsSelected on the selected tab.
    /// </summary>
    public class TabOption : NotifyObject
    {
        private bool _isSelected;

        public TabOption(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
    }
}
