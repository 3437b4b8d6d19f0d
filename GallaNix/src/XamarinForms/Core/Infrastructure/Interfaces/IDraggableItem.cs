namespace XamarinForms.Core.Infrastructure.Interfaces
{
    /// <summary>
    /// A list item that can be reordered by drag and drop.
    /// </summary>
    public interface IDraggableItem
    {
        bool CanDrag { get; }

        bool AllowDrop { get; }

        bool IsParentScrolledOrSwiped { get; set; }
    }
}
