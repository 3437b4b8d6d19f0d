using System;
using System.IO;
using Android.StandIn;

namespace GallaNix.Tests
{
    /// <summary>
    /// Gives each test a fresh stand-in device with its own empty data folder.
    /// </summary>
    public static class TestDevice
    {
        public static string Fresh()
        {
            var folder = Path.Combine(Path.GetTempPath(), "GallaNixTests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("GALLANIX_DATA_DIR", folder);
            AndroidHost.Reset();
            return folder;
        }
    }
}
