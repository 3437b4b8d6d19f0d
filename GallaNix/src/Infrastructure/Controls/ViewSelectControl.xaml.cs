/*
 * Shows a set of key/value choices as buttons and lets a caller await the one that is tapped.
 * Setting Items replaces the buttons. ShowAsync displays the control and returns a task, and a
 * button click completes that task with the chosen pair and its zero-based index. ShowAsync and
 * every click handler share one completion source, so each show replaces the one before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using GallaNix.Extensions;
using GallaNix.Infrastructure.Controls.Dialogs;
using GallaNix.Infrastructure.Element;
using GallaNix.Infrastructure.Models;
using Xamarin.Forms;

namespace GallaNix.Infrastructure.Controls
{
    public partial class ViewSelectControl
    {
        public event EventHandler Close;
        /// <summary>
        /// Created in ShowAsync and completed by the first click. Later clicks change nothing,
        /// because TrySetResult returns false once a result is set.
        /// </summary>
        TaskCompletionSource<SelectedItem<KeyValuePair<string, object>>> _task;

        private IReadOnlyList<KeyValuePair<string, object>> _items;

        public IReadOnlyList<KeyValuePair<string, object>> Items
        {
            get => _items;
            set
            {
                _items = value;
                // The old buttons are removed first, so assigning Items again replaces them
                // instead of adding to them.
                ItemsContainer.Clear();
                // Buttons are numbered from 1. A null list leaves the container empty.
                value?.Select((item, i) => CreateButton(item, i + 1, value.Count))
                    .ForEach(b => ItemsContainer.Add(b));
            }
        }

        public ViewSelectControl()
        {
            InitializeComponent();
            this.BackgroundColor = Color.Transparent;
        }

        private Button CreateButton(
            KeyValuePair<string, object> item, int number, int amount)
        {
            var view = new Button();
            view.Element().WidthRequest = 200;
            view.Element().Margin = new Thickness(12);
            view.Element().Height = 36;
            // A dynamic resource lets the button follow changes to the MediumButton style at
            // runtime.
            view.SetDynamicResource(Button.StyleProperty, "MediumButton");
            // Only the key is shown on the button; the value reaches the caller only in the
            // result.
            view.Element().Text = $"{item.Key}";
            // The reported index is number minus one, so with 3 items the buttons give 0, 1
            // and 2.
            view.Clicked += delegate { _task.TrySetResult(new SelectedItem<KeyValuePair<string, object>>(item, number - 1)); };
            return view;
        }

        /// <summary>
        /// The new modifier hides an inherited ShowAsync, so a call made through the base type does
        /// not reach this method.
        /// </summary>
        internal new Task<SelectedItem<KeyValuePair<string, object>>> ShowAsync()
        {
            // A pending caller from an earlier show gets a default result instead of waiting
            // forever.
            _task?.TrySetResult(default(SelectedItem<KeyValuePair<string, object>>));
            // A fresh source for each show keeps an already-completed task from being handed out
            // again.
            _task = new TaskCompletionSource<SelectedItem<KeyValuePair<string, object>>>();

            this.Show();

            return _task.Task;
        }
    }
}
