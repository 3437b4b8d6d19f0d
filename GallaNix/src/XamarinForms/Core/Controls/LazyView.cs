using Xamarin.Forms;

namespace XamarinForms.Core.Controls
{
    /// <summary>
    /// Something a ViewSwitcher can load on first activation.
    /// </summary>
    internal interface ILazyView
    {
        void LoadView();
    }

    /// <summary>
    /// A holder that creates its TView content only when ViewSwitcher first shows it.
    /// </summary>
    public class LazyView<TView> : ContentView, ILazyView where TView : View, new()
    {
        public bool IsLoaded { get; private set; }

        /// <summary>
        /// Creates the content once; later calls do nothing.
        /// </summary>
        public void LoadView()
        {
            if (IsLoaded)
            {
                return;
            }

            IsLoaded = true;
            Content = new TView();
        }
    }
}
