namespace GallaNix.Models.Enums
{
    /// <summary>
    /// App or widget theme; stored as int in settings and backups, so the values must not change.
    /// </summary>
    public enum ThemeEnum
    {
        Light = 0,
        Dark = 1,

        /// <summary>
        /// Dark between the dark-mode start and end times.
        /// </summary>
        Manual = 2,

        /// <summary>
        /// Follows the system theme.
        /// </summary>
        Auto = 3
    }
}
