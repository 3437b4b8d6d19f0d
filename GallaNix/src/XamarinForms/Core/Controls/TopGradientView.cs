using Xamarin.Forms;

namespace XamarinForms.Core.Controls
{
    /// <summary>
    /// A box filled with a vertical gradient from StartColor (top) to EndColor (bottom).
    /// </summary>
    public class TopGradientView : BoxView
    {
        public static readonly BindableProperty StartColorProperty =
            BindableProperty.Create(nameof(StartColor), typeof(Color), typeof(TopGradientView), Color.Transparent, propertyChanged: OnColorChanged);

        public static readonly BindableProperty EndColorProperty =
            BindableProperty.Create(nameof(EndColor), typeof(Color), typeof(TopGradientView), Color.Transparent, propertyChanged: OnColorChanged);

        public TopGradientView()
        {
            // Property-changed callbacks do not run for defaults, so the initial brush is built
            // here.
            UpdateBackground();
        }

        public Color StartColor
        {
            get => (Color)GetValue(StartColorProperty);
            set => SetValue(StartColorProperty, value);
        }

        public Color EndColor
        {
            get => (Color)GetValue(EndColorProperty);
            set => SetValue(EndColorProperty, value);
        }

        private static void OnColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((TopGradientView)bindable).UpdateBackground();
        }

        private void UpdateBackground()
        {
            // A fresh brush is built on every colour change. Points are relative to the box: (0,0)
            // to (0,1) runs from top to bottom at any size, and offsets 0 and 1 pin the colours to
            // those two edges.
            Background = new LinearGradientBrush(
                new GradientStopCollection
                {
                    new GradientStop(StartColor, 0),
                    new GradientStop(EndColor, 1)
                },
                new Point(0, 0),
                new Point(0, 1));
        }
    }
}
