namespace GallaNix.Models.Enums
{
    public enum ApplicationStateEnum
    {
        Trial = 0,

        /// <summary>
        /// Full features for a while after a rewarded ad.
        /// </summary>
        TemporaryFull = 1,

        Full = 2
    }
}
