namespace GallaNix.Infrastructure.Controls.Dialogs
{
    /// <summary>
    /// Kind of a MessageDialog.
    /// </summary>
    public enum DialogType
    {
        Error = 0,
        Success = 1,
        Warning = 2
    }
}
