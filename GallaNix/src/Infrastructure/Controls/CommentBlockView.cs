using GallaNix.Resources;
using Xamarin.Forms;

namespace GallaNix.Infrastructure.Controls
{
    /// <summary>
    /// The sleep's comment in italics; hidden while Text is empty.
    /// </summary>
    public sealed class CommentBlockView : Label
    {
        public CommentBlockView()
        {
            FontSize = FontSizes.SubBodyFontSize;
            FontAttributes = FontAttributes.Italic;
            // Hidden from the start, since Text begins empty and the toggle below runs only on a
            // change.
            IsVisible = false;
            this.SetAppThemeColor(TextColorProperty, Colors.SecondaryTextColorLight, Colors.SecondaryTextColorDark);
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == TextProperty.PropertyName)
            {
                // Null and empty both hide the label; whitespace-only text still shows it.
                IsVisible = !string.IsNullOrEmpty(Text);
            }
        }
    }
}
