using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace XamarinForms.Core.Controls.Pickers
{
    /// <summary>
    /// Base of the tappable pickers: OpenPickerCommand runs OnOpenPicker; ContentView and
    /// PlaceholderView are what the subclass shows, UpdateControl switches between them.
    /// </summary>
    public abstract class PickerBase : Grid
    {
        public static readonly BindableProperty AcceptCommandProperty =
            BindableProperty.Create(nameof(AcceptCommand), typeof(ICommand), typeof(PickerBase), null);

        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(PickerBase), null);

        public static readonly BindableProperty ContentViewProperty =
            BindableProperty.Create(nameof(ContentView), typeof(View), typeof(PickerBase), null, propertyChanged: OnViewChanged);

        public static readonly BindableProperty PlaceholderViewProperty =
            BindableProperty.Create(nameof(PlaceholderView), typeof(View), typeof(PickerBase), null, propertyChanged: OnViewChanged);

        protected PickerBase()
        {
            OpenPickerCommand = new Command(async () => await OnOpenPicker());
        }

        /// <summary>
        /// Run after the user accepted a value.
        /// </summary>
        public ICommand AcceptCommand
        {
            get => (ICommand)GetValue(AcceptCommandProperty);
            set => SetValue(AcceptCommandProperty, value);
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        /// <summary>
        /// Shown when a value is selected.
        /// </summary>
        public View ContentView
        {
            get => (View)GetValue(ContentViewProperty);
            set => SetValue(ContentViewProperty, value);
        }

        /// <summary>
        /// Shown when no value is selected.
        /// </summary>
        public View PlaceholderView
        {
            get => (View)GetValue(PlaceholderViewProperty);
            set => SetValue(PlaceholderViewProperty, value);
        }

        public ICommand OpenPickerCommand { get; }

        protected abstract Task OnOpenPicker();

        /// <summary>
        /// Refreshes what the picker shows; called when ContentView or PlaceholderView changes.
        /// </summary>
        protected virtual void UpdateControl()
        {
        }

        private static void OnViewChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((PickerBase)bindable).UpdateControl();
        }
    }
}
