using GallaNix.Droid.PlatformServices;
using GallaNix.Droid.Renderers;
using Xamarin.Forms;
using XamarinForms.Core.Controls;

// Platform services for DependencyService, and renderers for the maker's controls.
[assembly: Dependency(typeof(PlatformBatteryInfo))]
[assembly: ExportRenderer(typeof(AdvBanner), typeof(AdvBannerRenderer))]
