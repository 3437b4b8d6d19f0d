namespace XamarinForms.Core.PlatformServices
{
    public interface IExtendedDevicePlatformService
    {
        /// <summary>
        /// True on a device whose screen has a safe-area inset (notch, home indicator).
        /// </summary>
        bool IsDeviceWithSafeArea { get; }
    }
}
