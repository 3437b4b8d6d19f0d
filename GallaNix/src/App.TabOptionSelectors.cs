namespace GallaNix {
    using XamarinForms.Core.Controls.Tabs;
    using Xamarin.Forms;

    /// <summary>
    /// Точка входа в мобильное приложение.
    /// </summary>
#pragma warning disable S3964 // „Xamarin.Forms.Application“ implements „IDeserializable“, which set values during deserialization process.
    public partial class App : Application
#pragma warning restore S3964 // „Xamarin.Forms.Application“ implements „IDeserializable“, which set values during deserialization process.
    {
        /// <summary>
        /// Groups selector helpers for tab options used by the application shell.
        /// </summary>
        private sealed class TabOptionSelectors
        {
            /// <summary>
            /// Returns the tab name with a flag telling whether a tab was given, so callers can
            /// tell a missing tab from a tab whose name is empty.
            /// </summary>
            private static (string, bool) GetTabNameOrDefault(TabOption tab)
            {
                if (tab != null)
                {
                    return (tab.Name, true);
                }

                // A null tab yields (null, false), the default of the tuple.
                return default;
            }
        }
    }
}
