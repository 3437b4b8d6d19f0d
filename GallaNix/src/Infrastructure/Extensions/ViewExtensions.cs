using GallaNix.Infrastructure.Element;
using GallaNix.Infrastructure.Resources;
using GallaNix.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.CommunityToolkit.Effects;

namespace GallaNix.Infrastructure.Extensions
{
    public static class ViewExtensions
    {
        /// <summary>
        /// A shared static flag, so setting it affects every view that reads it.
        /// </summary>
        public static bool UseAutoSize;
    }
}
