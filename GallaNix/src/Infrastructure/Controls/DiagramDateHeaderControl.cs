using System;
using GallaNix.Areas.SleepStats.Controls;
using GallaNix.Resources;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;

namespace GallaNix.Infrastructure.Controls
{
    /// <summary>
    /// The day header over a diagram or table column: the day of the month over the short day
    /// name. A tap runs the TapHeaderCommand of the enclosing statistics control with this header
    /// as the parameter.
    /// </summary>
    public sealed class DiagramDateHeaderControl : Xamarin.Forms.ContentView
    {
        public static readonly BindableProperty DateProperty =
            BindableProperty.Create(nameof(Date), typeof(DateTime), typeof(DiagramDateHeaderControl), default(DateTime), propertyChanged: OnDateChanged);

        private readonly Label _label;

        public DiagramDateHeaderControl()
        {
            _label = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.NoWrap
            };
            Content = _label;

            // Binds to the nearest BaseSleepStatsControl ancestor, and outside one the tap has no
            // command. The header itself is the parameter, so the handler can read its Date.
            SetBinding(TouchEffect.CommandProperty, new Binding(nameof(BaseSleepStatsControl.TapHeaderCommand),
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(BaseSleepStatsControl))));
            SetValue(TouchEffect.CommandParameterProperty, this);
            // Transparent at rest, so only the pressed ripple shows.
            TouchEffect.SetNormalBackgroundColor(this, Color.Transparent);
            this.SetAppThemeColor(TouchEffect.PressedBackgroundColorProperty, Colors.RippleColorLight, Colors.RippleColorDark);
        }

        public DateTime Date
        {
            get => (DateTime)GetValue(DateProperty);
            set => SetValue(DateProperty, value);
        }

        /// <summary>
        /// Runs only when Date changes, so the label stays empty until Date is set to something
        /// other than default(DateTime).
        /// </summary>
        private static void OnDateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (DiagramDateHeaderControl)bindable;
            var date = (DateTime)newValue;

            // Formats follow the current culture: day 5 gives "05", shown over the abbreviated day
            // name.
            var day = new Span { Text = date.ToString("dd"), FontSize = FontSizes.CaptionFontSize, FontAttributes = FontAttributes.Bold };
            day.SetAppThemeColor(Span.TextColorProperty, Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark);
            var dayName = new Span { Text = date.ToString("ddd"), FontSize = FontSizes.MicroFontSize };
            dayName.SetAppThemeColor(Span.TextColorProperty, Colors.SecondaryTextColorLight, Colors.SecondaryTextColorDark);

            control._label.FormattedText = new FormattedString { Spans = { day, new Span { Text = Environment.NewLine }, dayName } };
        }
    }
}
