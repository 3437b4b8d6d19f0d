using System;
using Xamarin.Forms;

namespace XamarinForms.Core.Controls
{
    /// <summary>
    /// A ScrollView that raises ScrollEnded once no scroll position change has arrived for a
    /// short while.
    /// </summary>
    public class CustomScrollView : ScrollView
    {
        private static readonly TimeSpan EndDelay = TimeSpan.FromMilliseconds(250);
        private int _scrollVersion;

        public CustomScrollView()
        {
            Scrolled += OnScrolled;
        }

        public event EventHandler ScrollEnded;

        private void OnScrolled(object sender, ScrolledEventArgs e)
        {
            var version = ++_scrollVersion;
            Device.StartTimer(EndDelay, () =>
            {
                if (version == _scrollVersion)
                {
                    ScrollEnded?.Invoke(this, EventArgs.Empty);
                }

                return false;
            });
        }
    }
}
