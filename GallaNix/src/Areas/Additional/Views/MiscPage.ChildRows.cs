using GallaNix.Areas.Additional.ViewModels;
using System;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamarinForms.Core.Views;

namespace GallaNix.Areas.Additional.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MiscPage : ShellContentPage
    {
        private object FindResource(string key)
        {
            // A page-level resource takes priority over the application one. A key found in
            // neither place throws from the application dictionary indexer.
            if (Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        private View CreateChildItemView()
        {
            // The icon is 25 on iOS and 24 elsewhere. The same value sizes both icon columns,
            // which keeps the images and their columns equal.
            double iconSize = Device.RuntimePlatform == Device.iOS ? 25 : 24;

            var grid = new Grid
            {
                Padding = new Thickness(16, 0),
                ColumnSpacing = 16,
                RowSpacing = 4
            };
            // Each binding on the row resolves against the child item's BindingContext, so the
            // item has to expose TapCommand, and the item itself is what gets passed to that
            // command. OneTime means a later swap of the command is not picked up.
            grid.SetBinding(TouchEffect.CommandProperty, new Binding("TapCommand", BindingMode.OneTime));
            grid.SetBinding(TouchEffect.CommandParameterProperty, new Binding(".", BindingMode.OneTime));
            // The native ripple with one pulse is enabled only on Android. Other platforms fall
            // back to the pressed background color set below.
            if (Device.RuntimePlatform == Device.Android)
            {
                grid.SetValue(TouchEffect.NativeAnimationProperty, true);
                grid.SetValue(TouchEffect.PulseCountProperty, 1);
            }
            grid.SetOnAppTheme(TouchEffect.NativeAnimationColorProperty, FindResource("RippleColorLight"), FindResource("RippleColorDark"));
            grid.SetOnAppTheme(TouchEffect.PressedBackgroundColorProperty, FindResource("RippleColorLight"), FindResource("RippleColorDark"));
            grid.SetValue(TouchEffect.NormalBackgroundColorProperty, Color.Transparent);

            // The content row has a fixed height of 62. The Auto row holds only the separator.
            grid.RowDefinitions.Add(new RowDefinition { Height = 62 });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = iconSize });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = iconSize });

            var genderIcon = new Image
            {
                HeightRequest = iconSize,
                WidthRequest = iconSize,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(genderIcon, 0);
            Grid.SetColumn(genderIcon, 0);
            genderIcon.SetOnAppTheme(IconTintColorEffect.TintColorProperty, FindResource("PrimaryLight"), FindResource("PrimaryDark"));

            // Two DataTriggers set Source for IsMale false and true. If IsMale matches neither
            // resource value, no icon is shown.
            var girlTrigger = new DataTrigger(typeof(Image))
            {
                Binding = new Binding("IsMale"),
                Value = FindResource("BoolFalse")
            };
            girlTrigger.Setters.Add(new Setter { Property = Image.SourceProperty, Value = FindResource("GirlIcon") });
            genderIcon.Triggers.Add(girlTrigger);

            var boyTrigger = new DataTrigger(typeof(Image))
            {
                Binding = new Binding("IsMale"),
                Value = FindResource("BoolTrue")
            };
            boyTrigger.Setters.Add(new Setter { Property = Image.SourceProperty, Value = FindResource("BoyIcon") });
            genderIcon.Triggers.Add(boyTrigger);

            grid.Children.Add(genderIcon);

            var infoLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(infoLabel, 0);
            Grid.SetColumn(infoLabel, 1);
            infoLabel.SetOnAppTheme(Label.TextColorProperty, FindResource("PrimaryTextColorLight"), FindResource("PrimaryTextColorDark"));

            var formattedText = new FormattedString();

            // The cast assumes the resource is stored as a double. Any other type throws
            // InvalidCastException when the row is built.
            var nameSpan = new Span { FontSize = (double)FindResource("TitleFontSize") };
            nameSpan.SetBinding(Span.TextProperty, new Binding("Name", BindingMode.OneTime));
            formattedText.Spans.Add(nameSpan);

            // These newline spans at font size 1 and 2 act as thin vertical gaps between the name
            // and the age lines. The line height comes from the span's font size, so raising these
            // sizes makes the gaps wider.
            formattedText.Spans.Add(new Span { FontSize = 1, Text = Environment.NewLine });
            formattedText.Spans.Add(new Span { FontSize = 2, Text = Environment.NewLine });

            var fullAgeSpan = new Span
            {
                FontSize = (double)FindResource("SubBodyFontSize"),
                FontAttributes = FontAttributes.Italic
            };
            fullAgeSpan.SetBinding(Span.TextProperty, new Binding("FullAge", BindingMode.OneTime));
            fullAgeSpan.SetOnAppTheme(Span.TextColorProperty, FindResource("SecondaryTextColorLight"), FindResource("SecondaryTextColorDark"));
            formattedText.Spans.Add(fullAgeSpan);

            // The two size-1 newlines give a tighter gap than the 1+2 pair above the full age.
            formattedText.Spans.Add(new Span { FontSize = 1, Text = Environment.NewLine });
            formattedText.Spans.Add(new Span { FontSize = 1, Text = Environment.NewLine });

            var weeksSpan = new Span
            {
                FontSize = (double)FindResource("SubBodyFontSize"),
                FontAttributes = FontAttributes.Italic
            };
            weeksSpan.SetBinding(Span.TextProperty, new Binding("AgeInWeeks", BindingMode.OneTime));
            weeksSpan.SetOnAppTheme(Span.TextColorProperty, FindResource("SecondaryTextColorLight"), FindResource("SecondaryTextColorDark"));
            formattedText.Spans.Add(weeksSpan);

            infoLabel.FormattedText = formattedText;
            grid.Children.Add(infoLabel);

            var checkMark = new Image
            {
                HeightRequest = iconSize,
                WidthRequest = iconSize,
                VerticalOptions = LayoutOptions.Center,
                Source = (ImageSource)FindResource("CheckMarkIcon")
            };
            Grid.SetRow(checkMark, 0);
            Grid.SetColumn(checkMark, 2);
            // IsSelected and IsSeparatorVisible are bound without OneTime, so these visibility
            // changes track the item at runtime.
            checkMark.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSelected"));
            checkMark.SetOnAppTheme(IconTintColorEffect.TintColorProperty, FindResource("PrimaryLight"), FindResource("PrimaryDark"));
            grid.Children.Add(checkMark);

            // The left margin of 42 lines the separator up with the text column, since 16 column
            // spacing plus a 24 or 25 icon is about 41. The -16 right margin cancels the grid's
            // right padding so the line runs to the edge.
            var separator = new BoxView
            {
                Margin = new Thickness(42, 0, -16, 0),
                Style = (Style)FindResource("SeparatorStyle")
            };
            Grid.SetRow(separator, 1);
            Grid.SetColumn(separator, 0);
            Grid.SetColumnSpan(separator, 3);
            separator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSeparatorVisible"));
            grid.Children.Add(separator);

            return grid;
        }
    }
}
