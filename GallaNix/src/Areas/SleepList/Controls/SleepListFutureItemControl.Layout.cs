using System;
using GallaNix.Resources;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GallaNix.Areas.SleepList.Controls
{
    public partial class SleepListFutureItemControl : ContentView
    {
        /// <summary>
        /// Builds the visual tree in code; every resource key read here must exist in the
        /// application resources, or the indexer throws.
        /// </summary>
        private void InitializeComponent()
        {
            ResourceDictionary resources = Application.Current.Resources;

            Padding = new Thickness(8, 4);

            Frame contentFrame = new Frame { HasShadow = false, Padding = new Thickness(6, 4) };
            contentFrame.CornerRadius = (float)resources["ContentFrameCorners"];
            contentFrame.IsClippedToBounds = (bool)resources["BoolTrue"];
            contentFrame.SetBinding(VisualElement.BackgroundColorProperty, CreateAppThemeBinding(contentFrame, VisualElement.BackgroundColorProperty, resources["InputControlLight"], resources["InputControlDark"]));

            Grid mainGrid = new Grid();
            mainGrid.RowSpacing = 4;
            mainGrid.ColumnSpacing = 8;

            ColumnDefinition startContentColumn = new ColumnDefinition();
            if (Device.RuntimePlatform == Device.iOS)
                startContentColumn.Width = new GridLength(25);
            else if (Device.RuntimePlatform == Device.Android)
                startContentColumn.Width = new GridLength(24);

            mainGrid.ColumnDefinitions.Add(startContentColumn);
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition());
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(32) });
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(32) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            Label label = new Label { Text = LocalizedResources.Planning, FontAttributes = FontAttributes.Bold };
            Grid.SetColumn(label, 0);
            Grid.SetColumnSpan(label, 5);
            Grid.SetRow(label, 0);
            label.SetBinding(Label.TextColorProperty, CreateAppThemeBinding(label, Label.TextColorProperty, resources["PrimaryTextColorLight"], resources["PrimaryTextColorDark"]));
            label.FontSize = (double)resources["MicroFontSize"];
            label.TextTransform = TextTransform.Uppercase;
            mainGrid.Children.Add(label);

            Image timeStartImage = new Image { HeightRequest = (double)resources["ImageHeight"], HorizontalOptions = LayoutOptions.Center, WidthRequest = (double)resources["ImageHeight"], VerticalOptions = LayoutOptions.Center };
            Grid.SetColumn(timeStartImage, 0);
            Grid.SetRow(timeStartImage, 1);
            timeStartImage.SetBinding(Image.SourceProperty, new Binding { Path = "TimeImageSource", Mode = BindingMode.OneTime });
            DataTrigger durationSignImageDayTrigger = new DataTrigger(typeof(Image)) { Binding = new Binding { Path = "IsNight" }, Value = resources["BoolFalse"] };
            Setter durationSignImageDaySetter = new Setter { Property = IconTintColorEffect.TintColorProperty };
            durationSignImageDaySetter.Value = CreateAppThemeBinding(durationSignImageDaySetter, IconTintColorEffect.TintColorProperty, resources["DayBorderLight"], resources["DayBorderDark"]);
            durationSignImageDayTrigger.Setters.Add(durationSignImageDaySetter);
            timeStartImage.Triggers.Add(durationSignImageDayTrigger);
            DataTrigger durationSignImageNightTrigger = new DataTrigger(typeof(Image)) { Binding = new Binding { Path = "IsNight" }, Value = resources["BoolTrue"] };
            Setter durationSignImageNightSetter = new Setter { Property = IconTintColorEffect.TintColorProperty };
            durationSignImageNightSetter.Value = CreateAppThemeBinding(durationSignImageNightSetter, IconTintColorEffect.TintColorProperty, resources["NightBorderLight"], resources["NightBorderDark"]);
            durationSignImageNightTrigger.Setters.Add(durationSignImageNightSetter);
            timeStartImage.Triggers.Add(durationSignImageNightTrigger);
            mainGrid.Children.Add(timeStartImage);

            Label startTimeLabel = new Label { FontSize = (double)resources["MicroFontSize"], FontAttributes = FontAttributes.Bold, VerticalOptions = LayoutOptions.Center };
            Grid.SetColumn(startTimeLabel, 1);
            Grid.SetRow(startTimeLabel, 1);
            startTimeLabel.SetBinding(Label.TextProperty, new Binding { Path = "StartTimeString", Mode = BindingMode.OneTime });
            startTimeLabel.SetBinding(Label.TextColorProperty, CreateAppThemeBinding(startTimeLabel, Label.TextColorProperty, resources["PrimaryTextColorLight"], resources["PrimaryTextColorDark"]));
            mainGrid.Children.Add(startTimeLabel);

            Label durationLabel = new Label { VerticalOptions = LayoutOptions.Center };
            Grid.SetColumn(durationLabel, 2);
            Grid.SetRow(durationLabel, 1);
            durationLabel.SetBinding(Label.FormattedTextProperty, new Binding { Path = "DurationFormattedString", Mode = BindingMode.OneTime });
            durationLabel.SetBinding(Label.TextColorProperty, CreateAppThemeBinding(durationLabel, Label.TextColorProperty, resources["PrimaryTextColorLight"], resources["PrimaryTextColorDark"]));
            mainGrid.Children.Add(durationLabel);

            ContentView editContent = new ContentView { HeightRequest = 32, WidthRequest = 32, VerticalOptions = LayoutOptions.Center };
            Grid.SetColumn(editContent, 3);
            Grid.SetRow(editContent, 0);
            Grid.SetRowSpan(editContent, 2);
            editContent.SetBinding(TouchEffect.CommandProperty, new Binding { Path = "EditCommand", Mode = BindingMode.OneTime });
            editContent.SetBinding(TouchEffect.CommandParameterProperty, new Binding { Path = "InnerItem", Mode = BindingMode.OneTime });
            if (Device.RuntimePlatform == Device.Android)
            {
                editContent.SetValue(TouchEffect.NativeAnimationProperty, true);
                editContent.SetValue(TouchEffect.PulseCountProperty, 1);
            }
            editContent.SetBinding(TouchEffect.NativeAnimationColorProperty, CreateAppThemeBinding(editContent, TouchEffect.NativeAnimationColorProperty, resources["RippleColorLight"], resources["RippleColorDark"]));
            editContent.SetBinding(TouchEffect.PressedBackgroundColorProperty, CreateAppThemeBinding(editContent, TouchEffect.PressedBackgroundColorProperty, resources["RippleColorLight"], resources["RippleColorDark"]));
            editContent.SetValue(TouchEffect.NormalBackgroundColorProperty, Color.Transparent);
            Image editImage = new Image { Source = (ImageSource)resources["EditIcon"] };
            editImage.SetBinding(IconTintColorEffect.TintColorProperty, CreateAppThemeBinding(editImage, IconTintColorEffect.TintColorProperty, resources["SecondaryTextColorLight"], resources["SecondaryTextColorDark"]));
            editImage.VerticalOptions = LayoutOptions.Center;
            editImage.HorizontalOptions = LayoutOptions.Center;
            editImage.HeightRequest = (double)resources["ImageHeight"];
            editImage.WidthRequest = (double)resources["ImageHeight"];
            editContent.Content = editImage;
            mainGrid.Children.Add(editContent);

            ContentView removeContent = new ContentView
            {
                HeightRequest = 32,
                WidthRequest = 32,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(removeContent, 4);
            Grid.SetRow(removeContent, 0);
            Grid.SetRowSpan(removeContent, 2);
            removeContent.SetBinding(TouchEffect.CommandProperty, new Binding { Path = "RemoveCommand", Mode = BindingMode.OneTime });
            removeContent.SetBinding(TouchEffect.CommandParameterProperty, new Binding { Path = ".", Mode = BindingMode.OneTime });
            if (Device.RuntimePlatform == Device.Android)
            {
                removeContent.SetValue(TouchEffect.NativeAnimationProperty, true);
                removeContent.SetValue(TouchEffect.PulseCountProperty, 1);
            }
            removeContent.SetBinding(TouchEffect.NativeAnimationColorProperty, CreateAppThemeBinding(removeContent, TouchEffect.NativeAnimationColorProperty, resources["RippleColorLight"], resources["RippleColorDark"]));
            removeContent.SetBinding(TouchEffect.PressedBackgroundColorProperty, CreateAppThemeBinding(removeContent, TouchEffect.PressedBackgroundColorProperty, resources["RippleColorLight"], resources["RippleColorDark"]));
            removeContent.SetValue(TouchEffect.NormalBackgroundColorProperty, Color.Transparent);
            Image removeImage = new Image { Source = (ImageSource)resources["DeleteIcon"] };
            removeImage.SetBinding(IconTintColorEffect.TintColorProperty, CreateAppThemeBinding(removeImage, IconTintColorEffect.TintColorProperty, resources["ErrorColorLight"], resources["ErrorColorDark"]));
            removeImage.VerticalOptions = LayoutOptions.Center;
            removeImage.HorizontalOptions = LayoutOptions.Center;
            removeImage.HeightRequest = (double)resources["ImageHeight"];
            removeImage.WidthRequest = (double)resources["ImageHeight"];
            removeContent.Content = removeImage;
            mainGrid.Children.Add(removeContent);

            contentFrame.Content = mainGrid;
            Content = contentFrame;
        }

        private static BindingBase CreateAppThemeBinding(object target, BindableProperty property, object light, object dark)
        {
            AppThemeBindingExtension extension = new AppThemeBindingExtension { Light = light, Dark = dark };
            // Builds the light/dark binding the way XAML's AppThemeBinding does, so the caller
            // must pass the same object and property it later binds; a mismatched target or
            // property gives the extension the wrong context.
            return ((IMarkupExtension<BindingBase>)extension).ProvideValue(new ValueTargetProvider(target, property));
        }

        private sealed class ValueTargetProvider : IServiceProvider, IProvideValueTarget
        {
            public ValueTargetProvider(object targetObject, object targetProperty)
            {
                TargetObject = targetObject;
                TargetProperty = targetProperty;
            }

            public object TargetObject { get; }

            public object TargetProperty { get; }

            public object GetService(Type serviceType)
            {
                // Only the IProvideValueTarget service is offered; any other requested service
                // gets null.
                return serviceType == typeof(IProvideValueTarget) ? this : null;
            }
        }
    }
}
