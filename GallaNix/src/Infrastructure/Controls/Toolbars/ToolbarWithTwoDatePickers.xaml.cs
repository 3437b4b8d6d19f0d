using GallaNix.Infrastructure.Controls.Pickers;
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GallaNix.Infrastructure.Controls.Toolbars
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ToolbarWithTwoDatePickers : ToolbarBase
    {
        /// <summary>
        /// No default is set, so this command is null until it is bound.
        /// </summary>
        public static readonly BindableProperty AcceptStartPickerCommandProperty =
         BindableProperty.Create(nameof(AcceptStartPickerCommand),
             typeof(ICommand),
             typeof(ToolbarWithTwoDatePickers));

        public static readonly BindableProperty AcceptEndPickerCommandProperty =
         BindableProperty.Create(nameof(AcceptEndPickerCommand),
             typeof(ICommand),
             typeof(ToolbarWithTwoDatePickers));

        /// <summary>
        /// With no default given, this starts at DateTime.MinValue. The change handler runs only
        /// when a new value differs from the current one.
        /// </summary>
        public static readonly BindableProperty SelectedStartDateProperty =
             BindableProperty.Create(
               nameof(SelectedStartDate),
               typeof(DateTime),
               typeof(ToolbarWithTwoDatePickers),
                 propertyChanged: OnSelectedStartDateChanged);

        /// <summary>
        /// This default is created once, when the type loads, so every toolbar that never sets this
        /// property shares the same FormattedString instance.
        /// </summary>
        public static readonly BindableProperty SelectedStartTextProperty =
             BindableProperty.Create(
               nameof(SelectedStartText),
               typeof(FormattedString),
               typeof(ToolbarWithTwoDatePickers), defaultValue: new FormattedString());

        public static readonly BindableProperty SelectedEndDateProperty =
             BindableProperty.Create(
               nameof(SelectedEndDate),
               typeof(DateTime),
               typeof(ToolbarWithTwoDatePickers),
                 propertyChanged: OnSelectedEndDateChanged);

        /// <summary>
        /// This default is one FormattedString created once and shared by every toolbar that does
        /// not set its own value.
        /// </summary>
        public static readonly BindableProperty SelectedEndTextProperty =
             BindableProperty.Create(
               nameof(SelectedEndText),
               typeof(FormattedString),
               typeof(ToolbarWithTwoDatePickers), defaultValue: new FormattedString());

        /// <summary>
        /// This is nullable, so null is a valid value apart from the default of seven days.
        /// </summary>
        public static readonly BindableProperty MaxIntervalProperty = BindableProperty.Create(
             nameof(MaxInterval),
            typeof(int?),
            typeof(ToolbarWithTwoDatePickers),
            defaultValue: (int?)7, propertyChanged: OnMaxIntervalChanged);

        public ToolbarWithTwoDatePickers()
        {
            InitializeComponent();
        }

        public ICommand AcceptStartPickerCommand
        {
            get => (ICommand)GetValue(AcceptStartPickerCommandProperty);
            set => SetValue(AcceptStartPickerCommandProperty, value);
        }

        public ICommand AcceptEndPickerCommand
        {
            get => (ICommand)GetValue(AcceptEndPickerCommandProperty);
            set => SetValue(AcceptEndPickerCommandProperty, value);
        }

        public DateTime SelectedStartDate
        {
            get => (DateTime)GetValue(SelectedStartDateProperty);
            set => SetValue(SelectedStartDateProperty, value);
        }

        public FormattedString SelectedStartText
        {
            get => (FormattedString)GetValue(SelectedStartTextProperty);
            set => SetValue(SelectedStartTextProperty, value);
        }

        public DateTime SelectedEndDate
        {
            get => (DateTime)GetValue(SelectedEndDateProperty);
            set => SetValue(SelectedEndDateProperty, value);
        }

        public FormattedString SelectedEndText
        {
            get => (FormattedString)GetValue(SelectedEndTextProperty);
            set => SetValue(SelectedEndTextProperty, value);
        }

        public int? MaxInterval
        {
            get => (int?)GetValue(MaxIntervalProperty);
            set => SetValue(MaxIntervalProperty, value);
        }

        private static void OnSelectedStartDateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((ToolbarWithTwoDatePickers)bindable).UpdatePickerLimits();
        }

        private static void OnSelectedEndDateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((ToolbarWithTwoDatePickers)bindable).UpdatePickerLimits();
        }

        private static void OnMaxIntervalChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((ToolbarWithTwoDatePickers)bindable).UpdatePickerLimits();
        }

        /// <summary>
        /// The start can be picked up to MaxInterval days before the end and not after it, the end
        /// up to today; the owner re-derives the start from the end when a pick is accepted.
        /// </summary>
        private void UpdatePickerLimits()
        {
            // Before the end date is bound it is DateTime.MinValue, which has no earlier days.
            var hasEarlierDays = MaxInterval.HasValue && (SelectedEndDate - DateTime.MinValue).TotalDays > MaxInterval.Value;
            startPicker.MaximumDate = SelectedEndDate;
            startPicker.MinimumDate = hasEarlierDays ? SelectedEndDate.AddDays(-MaxInterval.Value) : (DateTime?)null;
            endPicker.MaximumDate = DateTime.Today;
        }
    }
}
