namespace GallaNix.Models.Enums
{
    /// <summary>
    /// Place of a sleep-list item in time. Present is the default, so an item built without a
    /// state (such as the running wake) belongs to the shown day.
    /// </summary>
    public enum SleepState
    {
        Present = 0,

        /// <summary>
        /// The previous day's night sleep shown at the top of a day.
        /// </summary>
        Past = 1,

        /// <summary>
        /// A planned sleep that has not started yet.
        /// </summary>
        Future = 2
    }
}
