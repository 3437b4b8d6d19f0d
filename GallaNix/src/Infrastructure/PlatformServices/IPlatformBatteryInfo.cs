namespace GallaNix.Infrastructure.PlatformServices
{
    /// <summary>
    /// The platform's battery-optimisation setting, which the widgets' minute tick depends on.
    /// </summary>
    public interface IPlatformBatteryInfo
    {
        void GoToSettings();

        bool IsIgnoredBatteryOptimizations();
    }
}
