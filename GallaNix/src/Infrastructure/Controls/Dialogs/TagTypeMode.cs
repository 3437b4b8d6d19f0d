namespace GallaNix.Infrastructure.Controls.Dialogs
{
    /// <summary>
    /// Values of SleepTagDb.Type.
    /// </summary>
    public enum TagTypeMode
    {
        Neutral = 0,
        Positive = 1,
        Negative = 2
    }
}
