namespace GallaNix.Infrastructure.Settings
{
    /// <summary>
    /// App tracking authorization status on iOS.
    /// </summary>
    public enum AppTrackingEnum
    {
        NotDetermined = 0,
        Restricted = 1,
        Denied = 2,
        Authorized = 3
    }
}
