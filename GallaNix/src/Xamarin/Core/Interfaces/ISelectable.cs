namespace Xamarin.Core.Interfaces
{
    public interface ISelectable
    {
        bool IsSelected { get; set; }

        void SetSelected(bool isSelected);
    }
}
