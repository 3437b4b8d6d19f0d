using System;
using GallaNix.Infrastructure.Controls.Dialogs;
using GallaNix.Infrastructure.Extensions;
using System.Collections;
using Xamarin.Forms;

namespace GallaNix.Infrastructure.Controls
{
    public partial class LazySelectControl
    {
        public event EventHandler Close;

        IEnumerable _source;

        public LazySelectControl(IEnumerable source)
        {
            InitializeComponent();
            this.Source = source;
        }

        public IEnumerable Source
        {
            get { return _source; }
            set
            {
                // Assigning the same instance again does not reset the list's ItemsSource.
                if (ReferenceEquals(value, _source)) return;
                _source = value;
                this.List.ItemsSource = value;
            }
        }

        private void RemoveSearchLabelTap(object sender, EventArgs e)
        {
            try
            {
                // Clearing the text and rerunning the search restores the unfiltered list.
                SearchEntry.Text = null;

                //Need to old state
                OnSearchChanged(SearchEntry.Text);
            }
            finally
            {
                // Focus goes back to the entry even if the search throws.
                SearchEntry.Focus();
            }

        }

        private void List_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            SelectedItem = e.SelectedItem;
            // The 250 ms wait lets the selection show before the dialog closes. It is keyed by the
            // method name, so repeated taps share one pending close.
            Wait.CreateAndWait(nameof(List_OnItemSelected), TimeSpan.FromMilliseconds(250),
                () =>
                {
                    Container.SafeCall(Close, this, e);
                    Container.SafePopModal();
                });
        }
    }
}
