using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;
using Xamarin.Forms.Internals;
using Xamarin.CommunityToolkit.Effects;
using GallaNix.Areas.SleepEditor.ViewModels.Items;
using GallaNix.Infrastructure.Element;
using GallaNix.Infrastructure.Presentation;

namespace GallaNix.Areas.SleepEditor.Controls
{
    public partial class SleepEditorCommonControl : Grid
    {
        /// <summary>
        /// Builds a tag chip. Its colours follow the item's Type ("0", "1" or "2") and the app
        /// theme; any other type gets no trigger colours.
        /// </summary>
        View CreateSleepTagItemView()
        {
            var frame = new Frame
            {
                Margin = new Thickness(0),
                Padding = new Thickness(8, 0),
                CornerRadius = (float)Resource("ContentFrameCorners"),
                HasShadow = false,
                HeightRequest = (double)Resource("SelectorHeight"),
                IsClippedToBounds = true,
            };

            // The neutral light background uses the dark border key, so in dark theme the
            // background and border share one colour.
            frame.Triggers.Add(SleepTypeTrigger("0",
                "NeutralBackgroundLight", "NeutralBorderDark",
                "NeutralBorderLight", "NeutralBorderDark"));
            frame.Triggers.Add(SleepTypeTrigger("1",
                "PositiveBackgroundLight", "PositiveBorderDark",
                "PositiveBorderLight", "PositiveBorderDark"));
            frame.Triggers.Add(SleepTypeTrigger("2",
                "NegativeBackgroundLight", "NegativeBorderDark",
                "NegativeBorderLight", "NegativeBorderDark"));

            var stack = new StackLayout { Orientation = StackOrientation.Horizontal };

            var header = new Label
            {
                FontSize = (double)Resource("BodyFontSize"),
                LineBreakMode = LineBreakMode.NoWrap,
                VerticalOptions = LayoutOptions.Center,
            };
            header.SetBinding(Label.TextProperty,
                new Binding(nameof(SleepTagItemViewModel.Header), BindingMode.OneTime));
            header.SetBinding(Label.TextColorProperty,
                ThemeBinding(header, Label.TextColorProperty, "PrimaryTextColorLight", "PrimaryTextColorDark"));
            stack.Children.Add(header);

            var delete = new ImageButton
            {
                HeightRequest = 20,
                WidthRequest = 20,
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.Center,
            };
            delete.SetBinding(ImageButton.CommandProperty,
                new Binding(nameof(SleepTagItemViewModel.Command), BindingMode.OneTime));
            // The item itself is the command parameter, so the command knows which tag to delete.
            delete.SetBinding(ImageButton.CommandParameterProperty, new Binding(".", BindingMode.OneTime));
            delete.Source = (ImageSource)Resource("DeleteIcon");
            delete.SetBinding(IconTintColorEffect.TintColorProperty,
                ThemeBinding(delete, IconTintColorEffect.TintColorProperty, "PrimaryTextColorLight", "PrimaryTextColorDark"));
            stack.Children.Add(delete);

            frame.Content = stack;
            return frame;
        }

        /// <summary>
        /// Applies the theme colours only while the bound Type equals the given string.
        /// </summary>
        DataTrigger SleepTypeTrigger(string type,
            string backgroundLight, string backgroundDark, string borderLight, string borderDark)
        {
            var trigger = new DataTrigger(typeof(Frame))
            {
                Binding = new Binding("Type"),
                Value = type,
            };
            trigger.Setters.Add(ThemeSetter(VisualElement.BackgroundColorProperty, backgroundLight, backgroundDark));
            trigger.Setters.Add(ThemeSetter(Frame.BorderColorProperty, borderLight, borderDark));
            return trigger;
        }

        Setter ThemeSetter(BindableProperty property, string lightKey, string darkKey)
        {
            var setter = new Setter { Property = property };
            // The target is Setter.Value itself, so the theme binding resolves on the setter and
            // not on the frame.
            setter.Value = ThemeBinding(setter, typeof(Setter).GetProperty(nameof(Setter.Value)), lightKey, darkKey);
            return setter;
        }

        /// <summary>
        /// Builds the binding by hand the way XAML would, giving the markup extension a value
        /// target because it needs one.
        /// </summary>
        BindingBase ThemeBinding(object target, object targetProperty, string lightKey, string darkKey)
        {
            var extension = new AppThemeBindingExtension
            {
                Light = Resource(lightKey),
                Dark = Resource(darkKey),
            };

            var services = new XamlServiceProvider();
            services.Add(typeof(IProvideValueTarget),
                new SimpleValueTargetProvider(new[] { target }, targetProperty, (INameScope)null));

            return ((IMarkupExtension<BindingBase>)extension).ProvideValue(services);
        }

        object Resource(string key)
        {
            // Local resources win over application resources. A key missing from both throws
            // KeyNotFoundException.
            return Resources.TryGetValue(key, out var value)
                ? value
                : Application.Current.Resources[key];
        }
    }
}
