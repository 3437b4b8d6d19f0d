using GallaNix.Infrastructure.Controls.Pickers;
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GallaNix.Infrastructure.Controls.Toolbars
{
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
    }
}
