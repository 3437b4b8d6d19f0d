using System.Linq;
using GallaNix.DAL.Models.Sleeps;
using GallaNix.Resources;
using Xamarin.Forms;

namespace GallaNix.Infrastructure.Controls
{
    /// <summary>
    /// The sleep's tags as chips coloured by tag type (0 neutral, 1 positive, 2 negative), under a
    /// "Tags" header when WithHeader. Hidden while there are no tags.
    /// </summary>
    public sealed class TagBlockControl : StackLayout
    {
        public static readonly BindableProperty TagsProperty =
            BindableProperty.Create(nameof(Tags), typeof(SleepTagDb[]), typeof(TagBlockControl), propertyChanged: OnTagsChanged);

        public static readonly BindableProperty WithHeaderProperty =
            BindableProperty.Create(nameof(WithHeader), typeof(bool), typeof(TagBlockControl), true);

        /// <summary>
        /// Wrapping lets chips flow onto further lines instead of overflowing the row.
        /// </summary>
        private readonly FlexLayout _tags = new FlexLayout { Wrap = FlexWrap.Wrap };

        public TagBlockControl()
        {
            Spacing = 4;
            // Starts hidden because the changed callback is not raised for the default null.
            IsVisible = false;

            var header = new Label
            {
                Text = LocalizedResources.Tags,
                TextTransform = TextTransform.Uppercase,
                FontSize = FontSizes.MicroFontSize,
                FontAttributes = FontAttributes.Bold
            };
            header.SetAppThemeColor(Label.TextColorProperty, Colors.SecondaryTextColorLight, Colors.SecondaryTextColorDark);
            header.SetBinding(IsVisibleProperty, new Binding(nameof(WithHeader), source: this));

            Children.Add(header);
            Children.Add(_tags);
        }

        public SleepTagDb[] Tags
        {
            get => (SleepTagDb[])GetValue(TagsProperty);
            set => SetValue(TagsProperty, value);
        }

        public bool WithHeader
        {
            get => (bool)GetValue(WithHeaderProperty);
            set => SetValue(WithHeaderProperty, value);
        }

        private static void OnTagsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (TagBlockControl)bindable;
            var tags = (SleepTagDb[])newValue;

            // Clearing before the visibility check means a null or empty array also removes the
            // previous chips.
            control._tags.Children.Clear();
            control.IsVisible = tags != null && tags.Any();
            if (!control.IsVisible)
            {
                return;
            }

            foreach (var tag in tags)
            {
                control._tags.Children.Add(CreateChip(tag));
            }
        }

        private static View CreateChip(SleepTagDb tag)
        {
            // NoWrap keeps each tag on one line; the flex layout wraps whole chips instead.
            var text = new Label { Text = tag.Header, FontSize = FontSizes.MicroFontSize, LineBreakMode = LineBreakMode.NoWrap };
            text.SetAppThemeColor(Label.TextColorProperty, Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark);

            var chip = new Frame
            {
                HasShadow = false,
                Padding = new Thickness(8, 2),
                Margin = new Thickness(0, 0, 4, 4),
                CornerRadius = (float)Application.Current.Resources["ContentFrameCorners"],
                Content = text
            };

            // Any type other than 1 or 2, unknown values included, is drawn neutral. In the dark
            // theme the fill uses the border colour.
            switch (tag.Type)
            {
                case 1:
                    chip.SetAppThemeColor(BackgroundColorProperty, ColorsNew.PositiveBackgroundLight, ColorsNew.PositiveBorderDark);
                    break;
                case 2:
                    chip.SetAppThemeColor(BackgroundColorProperty, ColorsNew.NegativeBackgroundLight, ColorsNew.NegativeBorderDark);
                    break;
                default:
                    chip.SetAppThemeColor(BackgroundColorProperty, ColorsNew.NeutralBackgroundLight, ColorsNew.NeutralBorderDark);
                    break;
            }

            return chip;
        }
    }
}
