namespace GallaNix.Areas.SleepEditor.ViewModels.Items
{
    /// <summary>
    /// Change state of an event row in the sleep editor.
    /// </summary>
    public enum ItemType
    {
        None = 0,
        Unchanged = 1,
        Added = 2,
        Edited = 3,
        Removed = 4
    }
}
