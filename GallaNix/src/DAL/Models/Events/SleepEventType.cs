namespace GallaNix.DAL.Models.Events
{
    /// <summary>
    /// Values of SleepFoodDb.Type; any other value is a custom event.
    /// </summary>
    public static class SleepEventType
    {
        public const int SleepBreak = 0;
        public const int Food = 1;
    }
}
