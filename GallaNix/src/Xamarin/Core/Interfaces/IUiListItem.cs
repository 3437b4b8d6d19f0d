namespace Xamarin.Core.Interfaces
{
    /// <summary>
    /// An item of a list drawn with first/last styling.
    /// </summary>
    public interface IUiListItem
    {
        bool IsFirst { get; set; }

        bool IsLast { get; set; }
    }
}
