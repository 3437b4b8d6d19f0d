/*
 * Provides single app-wide Android and iOS configuration objects, created once and never
 * reassigned.
 */
using GallaNix.Models;

namespace GallaNix
{
    public partial class App : Xamarin.Forms.Application
    {
        public static AndroidConfig AndroidConfig { get; } = new AndroidConfig();
        public static IosConfig IosConfig { get; } = new IosConfig();
    }
}
