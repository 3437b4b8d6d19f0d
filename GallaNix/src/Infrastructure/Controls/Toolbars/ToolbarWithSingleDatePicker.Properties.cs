using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GallaNix.Infrastructure.Controls.Toolbars
{
    public partial class ToolbarWithSingleDatePicker : ToolbarBase
    {
        /// <summary>
        /// Like FormattedText, the default FormattedString is one instance shared by every toolbar
        /// that leaves Header unset, so changing its spans shows in all of them.
        /// </summary>
        public static readonly BindableProperty HeaderProperty =
            BindableProperty.Create(nameof(Header), typeof(FormattedString), typeof(ToolbarBase), new FormattedString(), BindingMode.TwoWay);

        /// <summary>
        /// The default FormattedString is created once, when the property is registered, so every
        /// toolbar that never sets this value shares that same instance.
        /// </summary>
        public static readonly BindableProperty FormattedTextProperty =
            BindableProperty.Create(nameof(FormattedText), typeof(FormattedString), typeof(ToolbarWithSingleDatePicker), new FormattedString(), BindingMode.TwoWay);

        /// <summary>
        /// Null by default, so there is no placeholder until one is given.
        /// </summary>
        public static readonly BindableProperty FormattedPlaceholderProperty =
            BindableProperty.Create(nameof(FormattedPlaceholder), typeof(FormattedString), typeof(ToolbarWithSingleDatePicker), null, BindingMode.TwoWay);

        /// <summary>
        /// TwoWay default mode, as with the other properties here, so a plain binding can also
        /// write a value back to its source.
        /// </summary>
        public static readonly BindableProperty AcceptPickerCommandProperty =
            BindableProperty.Create(nameof(AcceptPickerCommand), typeof(ICommand), typeof(ToolbarWithSingleDatePicker), null, BindingMode.TwoWay);
    
        public static readonly BindableProperty PickerTitleProperty =
            BindableProperty.Create(nameof(PickerTitle), typeof(string), typeof(ToolbarWithSingleDatePicker), null, BindingMode.TwoWay);

        /// <summary>
        /// DateTime.MinValue stands for no date until a value is set or bound. TwoWay as the
        /// default mode means plain bindings write the picked date back to the source.
        /// </summary>
        public static readonly BindableProperty SelectedDateProperty =
            BindableProperty.Create(nameof(SelectedDate), typeof(DateTime), typeof(ToolbarWithSingleDatePicker), DateTime.MinValue, BindingMode.TwoWay);

        public FormattedString Header
        {
            get => (FormattedString)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public FormattedString FormattedText
        {
            // Until set, this returns the shared default instance. Add spans only to an instance
            // this toolbar was given.
            get => (FormattedString)GetValue(FormattedTextProperty);
            set => SetValue(FormattedTextProperty, value);
        }

        public FormattedString FormattedPlaceholder
        {
            get => (FormattedString)GetValue(FormattedPlaceholderProperty);
            set => SetValue(FormattedPlaceholderProperty, value);
        }

        public ICommand AcceptPickerCommand
        {
            get => (ICommand)GetValue(AcceptPickerCommandProperty);
            set => SetValue(AcceptPickerCommandProperty, value);
        }

        public string PickerTitle
        {
            get => (string)GetValue(PickerTitleProperty);
            set => SetValue(PickerTitleProperty, value);
        }

        public DateTime SelectedDate
        {
            get => (DateTime)GetValue(SelectedDateProperty);
            set => SetValue(SelectedDateProperty, value);
        }
    }
}
