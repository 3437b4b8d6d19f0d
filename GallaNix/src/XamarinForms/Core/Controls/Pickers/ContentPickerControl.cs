using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;

namespace XamarinForms.Core.Controls.Pickers
{
    /// <summary>
    /// Shows its child content; a tap (TouchEffect command) opens an action sheet of the items'
    /// texts, and the chosen item becomes SelectedIndex.
    /// </summary>
    public class ContentPickerControl : PickerBase
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IList<ContentPickerItem>), typeof(ContentPickerControl), null);

        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(ContentPickerControl), -1, BindingMode.TwoWay);

        public static readonly BindableProperty PressedColorProperty =
            BindableProperty.Create(nameof(PressedColor), typeof(Color), typeof(ContentPickerControl), Color.Default);

        public ContentPickerControl()
        {
            TouchEffect.SetCommand(this, OpenPickerCommand);
            SetBinding(TouchEffect.PressedBackgroundColorProperty, new Binding(nameof(PressedColor), source: this));
        }

        public IList<ContentPickerItem> ItemsSource
        {
            get => (IList<ContentPickerItem>)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        /// <summary>
        /// Background while pressed (TouchEffect.PressedBackgroundColor).
        /// </summary>
        public Color PressedColor
        {
            get => (Color)GetValue(PressedColorProperty);
            set => SetValue(PressedColorProperty, value);
        }

        /// <summary>
        /// A dismissed sheet leaves SelectedIndex unchanged.
        /// </summary>
        protected override async Task OnOpenPicker()
        {
            var items = ItemsSource;
            var page = Application.Current?.MainPage;
            // With no items, or before the app has a MainPage, a tap does nothing and
            // SelectedIndex keeps its value.
            if (items == null || items.Count == 0 || page == null)
            {
                return;
            }

            var texts = items.Select(x => x.Text).ToArray();
            // The sheet has no cancel or destroy button. Any result that is not one of the texts,
            // such as a dismissed sheet, gives -1 below.
            var answer = await page.DisplayActionSheet(Title, null, null, texts);
            // With duplicate texts the first match wins. For example, with texts {"A", "B", "A"},
            // choosing the third gives 0, so a later item with a repeated Text can never be
            // selected.
            var index = Array.IndexOf(texts, answer);
            if (index >= 0)
            {
                SelectedIndex = index;
                // AcceptCommand runs only after a real choice, and SelectedIndex is already
                // updated by then.
                AcceptCommand?.Execute(null);
            }
        }
    }
}
