using System;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Resources;
using Xamarin.Forms;
using XamarinForms.Core.Controls.Pickers;

namespace GallaNix.Infrastructure.Controls
{
    /// <summary>
    /// A settings row showing Text and the selected time; a tap opens the time prompt titled
    /// Title, and the accepted time, kept within Minimum..Maximum, is written back to SelectedTime.
    /// </summary>
    public sealed class SettingsTimeSpanControl : Xamarin.Forms.ContentView
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(SettingsTimeSpanControl));

        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(SettingsTimeSpanControl));

        /// <summary>
        /// Non-nullable here while the picker's SelectedTime is nullable: once bound, the picker
        /// always holds a time (zero by default) rather than null, so it shows the row and not a
        /// placeholder.
        /// </summary>
        public static readonly BindableProperty SelectedTimeProperty =
            BindableProperty.Create(nameof(SelectedTime), typeof(TimeSpan), typeof(SettingsTimeSpanControl), default(TimeSpan), BindingMode.TwoWay, propertyChanged: OnSelectedTimeChanged);

        /// <summary>
        /// Null means no lower bound; the picker does the clamping.
        /// </summary>
        public static readonly BindableProperty MinimumProperty =
            BindableProperty.Create(nameof(Minimum), typeof(TimeSpan?), typeof(SettingsTimeSpanControl));

        /// <summary>
        /// Null means no upper bound.
        /// </summary>
        public static readonly BindableProperty MaximumProperty =
            BindableProperty.Create(nameof(Maximum), typeof(TimeSpan?), typeof(SettingsTimeSpanControl));

        private readonly Label _value;

        public SettingsTimeSpanControl()
        {
            var caption = new Label { FontSize = FontSizes.BodyFontSize, VerticalOptions = LayoutOptions.Center };
            caption.SetAppThemeColor(Label.TextColorProperty, Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark);
            caption.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));

            // The changed callback is not raised for the default value, so the initial text is set
            // here.
            _value = new Label { VerticalOptions = LayoutOptions.Center, FormattedText = StringHelper.GetSecondaryFormattedTime(SelectedTime) };
            Grid.SetColumn(_value, 1);

            var row = new Grid
            {
                Padding = new Thickness(16, 0, 16, 0),
                HeightRequest = 46,
                ColumnDefinitions = { new ColumnDefinition(), new ColumnDefinition { Width = GridLength.Auto } },
                Children = { caption, _value }
            };

            // The whole row is the picker's content, so a tap anywhere on it opens the prompt.
            var picker = new TimePickerControl { ContentView = row };
            // TwoWay carries the clamped time the picker accepts back into SelectedTime. That
            // updates the label through the changed callback and flows on to the outer binding.
            picker.SetBinding(TimePickerControl.SelectedTimeProperty, new Binding(nameof(SelectedTime), BindingMode.TwoWay, source: this));
            picker.SetBinding(TimePickerControl.MinimumTimeProperty, new Binding(nameof(Minimum), source: this));
            picker.SetBinding(TimePickerControl.MaximumTimeProperty, new Binding(nameof(Maximum), source: this));
            picker.SetBinding(PickerBase.TitleProperty, new Binding(nameof(Title), source: this));
            Content = picker;
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public TimeSpan SelectedTime
        {
            get => (TimeSpan)GetValue(SelectedTimeProperty);
            set => SetValue(SelectedTimeProperty, value);
        }

        public TimeSpan? Minimum
        {
            get => (TimeSpan?)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public TimeSpan? Maximum
        {
            get => (TimeSpan?)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        /// <summary>
        /// Relies on _value existing; it is created in the constructor before any binding on this
        /// control can change the time.
        /// </summary>
        private static void OnSelectedTimeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (SettingsTimeSpanControl)bindable;
            control._value.FormattedText = StringHelper.GetSecondaryFormattedTime((TimeSpan)newValue);
        }
    }
}
