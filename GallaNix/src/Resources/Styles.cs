using Xamarin.Forms;

namespace GallaNix.Resources
{
    /// <summary>
    /// Typed access to the shared styles in the application resources.
    /// </summary>
    public static class Styles
    {
        public static Style SeparatorStyle => (Style)Application.Current.Resources["SeparatorStyle"];
    }
}
