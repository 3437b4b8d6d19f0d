using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;

namespace GallaNix.Areas.SleepList.Controls
{
    public partial class SleepListStatsHeaderView : ContentView
    {
        private void InitializeComponent()
        {
            var isAndroid = Device.RuntimePlatform == Device.Android;

            HeightRequest = (double)GetResource("SettingsItemHeight");

            var grid = new Grid
            {
                ColumnSpacing = 4,
                Padding = new Thickness(12, 0, 8, 0)
            };
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(32) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(32) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(32) });

            var label = new Label { FontAttributes = FontAttributes.Bold };
            label.SetBinding(Label.TextProperty, new Binding("Header", BindingMode.OneTime));
            label.SetBinding(Label.TextColorProperty, CreateThemeBinding(label, Label.TextColorProperty, "PrimaryTextColorLight", "PrimaryTextColorDark"));
            label.FontSize = (double)GetResource("BodyFontSize");
            label.TextTransform = TextTransform.Uppercase;
            label.VerticalOptions = LayoutOptions.Center;
            grid.Children.Add(label);

            var contentview = new ContentView { HeightRequest = 32, WidthRequest = 32 };
            Grid.SetColumn(contentview, 1);
            contentview.SetBinding(TouchEffect.CommandProperty, new Binding("ChangeModeCommand", BindingMode.OneTime));
            contentview.SetValue(TouchEffect.CommandParameterProperty, GetResource("BoolFalse"));
            contentview.SetValue(TouchEffect.NativeAnimationProperty, isAndroid ? true : (bool)TouchEffect.NativeAnimationProperty.DefaultValue);
            contentview.SetValue(TouchEffect.PulseCountProperty, isAndroid ? 1 : (int)TouchEffect.PulseCountProperty.DefaultValue);
            contentview.SetBinding(TouchEffect.NativeAnimationColorProperty, CreateThemeBinding(contentview, TouchEffect.NativeAnimationColorProperty, "RippleColorLight", "RippleColorDark"));
            contentview.SetBinding(TouchEffect.PressedBackgroundColorProperty, CreateThemeBinding(contentview, TouchEffect.PressedBackgroundColorProperty, "RippleColorLight", "RippleColorDark"));
            contentview.SetValue(TouchEffect.NormalBackgroundColorProperty, Color.Transparent);

            var image = new Image
            {
                Source = (ImageSource)GetResource("ListIcon"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                HeightRequest = (double)GetResource("ImageHeight"),
                WidthRequest = (double)GetResource("ImageHeight")
            };
            image.SetBinding(IconTintColorEffect.TintColorProperty, CreateThemeBinding(image, IconTintColorEffect.TintColorProperty, "PrimaryLight", "PrimaryDark"));
            var setter1 = new Setter { Property = IconTintColorEffect.TintColorProperty };
            setter1.Value = CreateThemeBinding(setter1, IconTintColorEffect.TintColorProperty, "AccentLight", "AccentDark");
            var datatrigger2 = new DataTrigger(typeof(Image))
            {
                Binding = new Binding("IsListSelected"),
                Value = GetResource("BoolTrue")
            };
            datatrigger2.Setters.Add(setter1);
            image.Triggers.Add(datatrigger2);
            contentview.Content = image;
            grid.Children.Add(contentview);

            var contentview2 = new ContentView { HeightRequest = 32, WidthRequest = 32 };
            Grid.SetColumn(contentview2, 2);
            contentview2.SetBinding(TouchEffect.CommandProperty, new Binding("ChangeModeCommand", BindingMode.OneTime));
            contentview2.SetValue(TouchEffect.CommandParameterProperty, GetResource("BoolTrue"));
            contentview2.SetValue(TouchEffect.NativeAnimationProperty, isAndroid ? true : (bool)TouchEffect.NativeAnimationProperty.DefaultValue);
            contentview2.SetValue(TouchEffect.PulseCountProperty, isAndroid ? 1 : (int)TouchEffect.PulseCountProperty.DefaultValue);
            contentview2.SetBinding(TouchEffect.NativeAnimationColorProperty, CreateThemeBinding(contentview2, TouchEffect.NativeAnimationColorProperty, "RippleColorLight", "RippleColorDark"));
            contentview2.SetBinding(TouchEffect.PressedBackgroundColorProperty, CreateThemeBinding(contentview2, TouchEffect.PressedBackgroundColorProperty, "RippleColorLight", "RippleColorDark"));
            contentview2.SetValue(TouchEffect.NormalBackgroundColorProperty, Color.Transparent);

            var image2 = new Image
            {
                Source = (ImageSource)GetResource("TilesIcon"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                HeightRequest = (double)GetResource("ImageHeight"),
                WidthRequest = (double)GetResource("ImageHeight")
            };
            image2.SetBinding(IconTintColorEffect.TintColorProperty, CreateThemeBinding(image2, IconTintColorEffect.TintColorProperty, "PrimaryLight", "PrimaryDark"));
            var setter4 = new Setter { Property = IconTintColorEffect.TintColorProperty };
            setter4.Value = CreateThemeBinding(setter4, IconTintColorEffect.TintColorProperty, "AccentLight", "AccentDark");
            var datatrigger4 = new DataTrigger(typeof(Image))
            {
                Binding = new Binding("IsListSelected"),
                Value = GetResource("BoolFalse")
            };
            datatrigger4.Setters.Add(setter4);
            image2.Triggers.Add(datatrigger4);
            contentview2.Content = image2;
            grid.Children.Add(contentview2);

            var boxview = new BoxView
            {
                Style = (Style)GetResource("SeparatorStyle"),
                Margin = new Thickness(0, 4)
            };
            Grid.SetColumn(boxview, 3);
            grid.Children.Add(boxview);

            var contentview3 = new ContentView { HeightRequest = 32, WidthRequest = 32 };
            Grid.SetColumn(contentview3, 4);
            contentview3.SetBinding(TouchEffect.CommandProperty, new Binding("GoToSettingsCommand", BindingMode.OneTime));
            contentview3.SetValue(TouchEffect.NativeAnimationProperty, isAndroid ? true : (bool)TouchEffect.NativeAnimationProperty.DefaultValue);
            contentview3.SetValue(TouchEffect.PulseCountProperty, isAndroid ? 1 : (int)TouchEffect.PulseCountProperty.DefaultValue);
            contentview3.SetBinding(TouchEffect.NativeAnimationColorProperty, CreateThemeBinding(contentview3, TouchEffect.NativeAnimationColorProperty, "RippleColorLight", "RippleColorDark"));
            contentview3.SetBinding(TouchEffect.PressedBackgroundColorProperty, CreateThemeBinding(contentview3, TouchEffect.PressedBackgroundColorProperty, "RippleColorLight", "RippleColorDark"));
            contentview3.SetValue(TouchEffect.NormalBackgroundColorProperty, Color.Transparent);

            var image3 = new Image
            {
                Source = (ImageSource)GetResource("SettingsMenuIcon"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                HeightRequest = (double)GetResource("ImageHeight"),
                WidthRequest = (double)GetResource("ImageHeight")
            };
            image3.SetBinding(IconTintColorEffect.TintColorProperty, CreateThemeBinding(image3, IconTintColorEffect.TintColorProperty, "AccentLight", "AccentDark"));
            contentview3.Content = image3;
            grid.Children.Add(contentview3);

            Content = grid;
        }

        private static object GetResource(string key)
        {
            // A missing key leaves value null, so casts to double throw.
            Application.Current.Resources.TryGetValue(key, out var value);
            return value;
        }

        /// <summary>
        /// Builds the same binding XAML's AppThemeBinding would produce, so colours switch with the
        /// light or dark theme at runtime; target and property are passed because ProvideValue
        /// needs a value target.
        /// </summary>
        private static BindingBase CreateThemeBinding(object target, BindableProperty property, string lightKey, string darkKey)
        {
            var extension = new AppThemeBindingExtension
            {
                Light = GetResource(lightKey),
                Dark = GetResource(darkKey)
            };
            var serviceProvider = new XamlServiceProvider();
            serviceProvider.Add(typeof(IProvideValueTarget), new SimpleValueTargetProvider(new[] { target }, property, null));
            return ((IMarkupExtension<BindingBase>)extension).ProvideValue(serviceProvider);
        }
    }
}
