using System;
using Xamarin.Forms;

namespace XamarinForms.Core.Builders
{
    /// <summary>
    /// Fluent builder of a Span.
    /// </summary>
    public class SpanBuilder
    {
        private readonly Span _span;

        public SpanBuilder(string text)
        {
            _span = new Span { Text = text };
        }

        /// <summary>
        /// A line break at the given font size, used as vertical spacing.
        /// </summary>
        public static Span NewLine(double fontSize)
        {
            return new Span { Text = Environment.NewLine, FontSize = fontSize };
        }

        public SpanBuilder WithBold()
        {
            _span.FontAttributes |= FontAttributes.Bold;
            return this;
        }

        public SpanBuilder SetFontSize(double size)
        {
            _span.FontSize = size;
            return this;
        }

        /// <summary>
        /// The text colour follows the app theme.
        /// </summary>
        public SpanBuilder SetTextColor(Color light, Color dark)
        {
            _span.SetAppThemeColor(Span.TextColorProperty, light, dark);
            return this;
        }

        public Span GetSpan()
        {
            return _span;
        }
    }
}
