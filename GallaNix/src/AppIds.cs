namespace GallaNix {
    using XamarinForms.Core.Helpers;

    public static class AppIds
    {
        /// <summary>
        /// The identifier depends on the running platform, so the same property gives a different
        /// value on each store.
        /// </summary>
        public static string AppId => DeviceHelper.OnPlatform<string>("YOUR_APPSTORE_APP_ID", "YOUR_ANDROID_PACKAGE_NAME");
    }
}
