using GallaNix.Resources;
using Xamarin.Forms;

namespace GallaNix.Infrastructure.Controls
{
    /// <summary>
    /// A chip naming the sleep place (Header).
    /// </summary>
    public sealed class SleepPlaceControl : Frame
    {
        public static readonly BindableProperty HeaderProperty =
            BindableProperty.Create(nameof(Header), typeof(string), typeof(SleepPlaceControl));

        public SleepPlaceControl()
        {
            HasShadow = false;
            Padding = new Thickness(8, 2);
            // Application.Current must be set and the resource must exist as a boxed float, or
            // this cast throws at construction.
            CornerRadius = (float)Application.Current.Resources["ContentFrameCorners"];
            this.SetAppThemeColor(BackgroundColorProperty, ColorsNew.InputControlLight, ColorsNew.InputControlDark);

            // Tail truncation keeps a long place name on one line inside the chip.
            var header = new Label { FontSize = FontSizes.MicroFontSize, LineBreakMode = LineBreakMode.TailTruncation };
            header.SetAppThemeColor(Label.TextColorProperty, Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark);
            header.SetBinding(Label.TextProperty, new Binding(nameof(Header), source: this));
            Content = header;
        }

        public string Header
        {
            get => (string)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }
    }
}
