/*
 * Keeps a list of dates and a selected date as bindable properties and rebuilds the view whenever
 * either of them changes. Both changes go through one debounced handler, which calls
 * ChangeViewData on the control.
 */
using System;
using NodaTime;
using GallaNix.Infrastructure.Controls;
using GallaNix.Infrastructure.Controls.DataGrid;
using GallaNix.Infrastructure.Element;
using GallaNix.Infrastructure.Presentation;
using GallaNix.Resources;
using Xamarin.Forms;

namespace GallaNix.Areas.Screens.Controls
{
    public partial class SelectTimeControl 
    {
        /// <summary>
        /// Both properties share one change handler, so changing either rebuilds the view.
        /// </summary>
        public static readonly BindableProperty
            DateItemsProperty =
                BindableProperty.Create(nameof(DateItems), typeof(DateItem[]), typeof(SelectTimeControl),
                    propertyChanged: EntryChanged);
        /// <summary>
        /// Binds two-way by default, so a value the control writes to SelectedDate flows back to
        /// the bound source.
        /// </summary>
        public static readonly BindableProperty
            SelectedDateProperty =
                BindableProperty.Create(nameof(SelectedDate), typeof(DateItem), typeof(SelectTimeControl),
                    defaultBindingMode: BindingMode.TwoWay,
                    propertyChanged: EntryChanged);

        public DateItem[] DateItems
        {
            get => (DateItem[])GetValue(DateItemsProperty);
            set => SetValue(DateItemsProperty, value);
        }

        public DateItem SelectedDate
        {
            get => (DateItem)GetValue(SelectedDateProperty);
            set => SetValue(SelectedDateProperty, value);
        }

        public SelectTimeControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The old and new values are ignored: the rebuild reads the current property values when
        /// it runs.
        /// </summary>
        static void EntryChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            // Objects that are not a SelectTimeControl are skipped, and the typed instance is what
            // the delayed callback captures.
            if (!(bindable is SelectTimeControl view)) return;
            // Changes within 50 ms share one key, so setting both properties together rebuilds
            // once.
            Wait.CreateAndWait($"{nameof(SelectTimeControl)}.{nameof(EntryChanged)}", TimeSpan.FromMilliseconds(50),
                () => view.ChangeViewData());
        }
    }
}
