// Stand-in for Rg.Plugins.Popup: the popup stack.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public interface IPopupNavigation
    {
        /// <summary>
        /// The open popups, the topmost last.
        /// </summary>
        IReadOnlyList<PopupPage> PopupStack { get; }

        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAsync(bool animate = true);

        Task PopAllAsync(bool animate = true);
    }

    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupNavigationImpl();
    }

    /// <summary>
    /// Shows a popup over the application's pages: the page joins the application, is marked
    /// live like a rendered page (so its alerts are delivered) and gets Appearing; closing it raises
    /// Disappearing and detaches it.
    /// </summary>
    internal sealed class PopupNavigationImpl : IPopupNavigation
    {
        private readonly List<PopupPage> _stack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack => _stack;

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
            {
                throw new ArgumentNullException(nameof(page));
            }

            if (_stack.Contains(page))
            {
                throw new InvalidOperationException("The page has been pushed already.");
            }

            page.Parent = Application.Current;
            page.IsPlatformEnabled = true;
            _stack.Add(page);
            ((IPageController)page).SendAppearing();
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            if (_stack.Count == 0)
            {
                throw new InvalidOperationException("No Page in PopupStack");
            }

            Remove(_stack[_stack.Count - 1]);
            return Task.CompletedTask;
        }

        public Task PopAllAsync(bool animate = true)
        {
            if (_stack.Count == 0)
            {
                throw new InvalidOperationException("No Page in PopupStack");
            }

            while (_stack.Count > 0)
            {
                Remove(_stack[_stack.Count - 1]);
            }

            return Task.CompletedTask;
        }

        private void Remove(PopupPage page)
        {
            _stack.Remove(page);
            ((IPageController)page).SendDisappearing();
            page.Parent = null;
        }
    }
}
