using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace XamarinForms.Core.Controls
{
    /// <summary>
    /// Shows the Content of the condition whose State equals the current State (compared as
    /// text, so an enum value matches its name).
    /// </summary>
    [ContentProperty(nameof(Conditions))]
    public class StateContainer : ContentView
    {
        public static readonly BindableProperty StateProperty =
            BindableProperty.Create(nameof(State), typeof(object), typeof(StateContainer), null, propertyChanged: OnStateChanged);

        private readonly ObservableCollection<StateCondition> _conditions = new ObservableCollection<StateCondition>();

        public StateContainer()
        {
            // XAML fills Conditions as the content property, so each added condition re-evaluates
            // which content to show.
            _conditions.CollectionChanged += OnConditionsChanged;
        }

        public object State
        {
            get => GetValue(StateProperty);
            set => SetValue(StateProperty, value);
        }

        public IList<StateCondition> Conditions => _conditions;

        private static void OnStateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((StateContainer)bindable).UpdateContent();
        }

        private void OnConditionsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateContent();
        }

        private void UpdateContent()
        {
            // States compare as text, so an enum value Loading matches a condition whose State is
            // "Loading". A null State matches only a condition with a null State.
            var state = State?.ToString();
            // The first matching condition wins, and no match clears Content. StateCondition
            // properties do not notify, so editing a condition after adding it changes nothing
            // until State or the list changes.
            Content = _conditions.FirstOrDefault(x => x.State?.ToString() == state)?.Content;
        }
    }

    /// <summary>
    /// The view StateContainer shows for one State.
    /// </summary>
    [ContentProperty(nameof(Content))]
    public class StateCondition
    {
        public object State { get; set; }

        public View Content { get; set; }
    }
}
