using System.Diagnostics.CodeAnalysis;
using GallaNix.Infrastructure.Controls.Pickers;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamarinForms.Core.Controls.Pickers;

namespace GallaNix.Infrastructure.Controls.Toolbars
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ToolbarWithSingleDatePicker : ToolbarBase
    {
        /// <summary>
        /// Points every binding at this control rather than at the inherited BindingContext, so the
        /// command, date and text paths resolve against properties of the toolbar itself.
        /// </summary>
        private ToolbarWithSingleDatePicker ctrlRoot;
        private DatePickerControl picker;

        public ToolbarWithSingleDatePicker() => InitializeComponent();

        /// <summary>
        /// Builds the layout in code; the grid must be sized before children are added because each
        /// child is placed by column index 0, 1 or 2.
        /// </summary>
        private void InitializeComponent()
        {
            ctrlRoot = this;

            Padding = new Thickness(16, 0, 16, 8);
            this.SetAppThemeColor(BackgroundColorProperty,
                GetResource<Color>("WhitePageBackgroundLight"),
                GetResource<Color>("PageBackgroundDark"));
            ColumnSpacing = 16;

            ColumnDefinitions.Add(new ColumnDefinition { Width = GetResource<GridLength>("NavToolbarGridLength") });
            ColumnDefinitions.Add(new ColumnDefinition());
            ColumnDefinitions.Add(new ColumnDefinition { Width = GetResource<GridLength>("NavToolbarGridLength") });

            Children.Add(CreateNavigationFrame(0, "BackCommand", "PrevDayIcon"));
            Children.Add(CreatePickerFrame());
            Children.Add(CreateNavigationFrame(2, "NextCommand", "NextDayIcon"));
        }

        private Frame CreateNavigationFrame(int column, string commandPath, string iconKey)
        {
            var frame = CreateTouchFrame(column);
            TouchEffect.SetNormalBackgroundColor(frame, Color.Transparent);
            // Commands are bound by path, so the back and next frames differ only by their command
            // and icon.
            frame.SetBinding(TouchEffect.CommandProperty, new Binding(commandPath, source: ctrlRoot));
            frame.WidthRequest = GetResource<double>("NavToolbarButtonWidth");
            frame.HeightRequest = GetResource<double>("NavToolbarButtonWidth");
            frame.VerticalOptions = LayoutOptions.Center;

            var image = new Image
            {
                HeightRequest = GetResource<double>("ImageHeight"),
                HorizontalOptions = LayoutOptions.Center,
                Source = GetResource<ImageSource>(iconKey)
            };
            // Tints the icon so one image serves both themes.
            image.SetAppThemeColor(IconTintColorEffect.TintColorProperty, GetResource<Color>("PrimaryLight"), Color.White);
            image.VerticalOptions = LayoutOptions.Center;
            image.WidthRequest = GetResource<double>("ImageHeight");

            frame.Content = image;
            return frame;
        }

        private Frame CreatePickerFrame()
        {
            var frame = CreateTouchFrame(1);
            frame.SetAppThemeColor(TouchEffect.NormalBackgroundColorProperty,
                GetResource<Color>("InputControlLight"),
                GetResource<Color>("InputControlDark"));
            frame.HeightRequest = GetResource<double>("NavToolbarButtonWidth");
            frame.VerticalOptions = LayoutOptions.Center;

            picker = new DatePickerControl();
            // Two-way so a date chosen in the picker flows back into SelectedDate, and a change
            // made by the side buttons shows in the picker.
            picker.SetBinding(DatePickerControl.SelectedDateProperty, new Binding("SelectedDate", BindingMode.TwoWay, source: ctrlRoot));
            picker.SetBinding(PickerBase.AcceptCommandProperty, new Binding("AcceptPickerCommand", source: ctrlRoot));
            picker.SetBinding(PickerBase.TitleProperty, new Binding("PickerTitle", source: ctrlRoot));

            var label = new Label();
            label.SetBinding(Label.FormattedTextProperty, new Binding("FormattedText", source: ctrlRoot));
            label.VerticalOptions = LayoutOptions.Center;
            label.HorizontalOptions = LayoutOptions.Center;
            label.HorizontalTextAlignment = TextAlignment.Center;

            // The label becomes the picker's visible content, so tapping the formatted date opens
            // the picker.
            picker.SetValue(PickerBase.ContentViewProperty, new ContentView { Content = label });

            frame.Content = picker;
            return frame;
        }

        private static Frame CreateTouchFrame(int column)
        {
            var frame = new Frame();
            Grid.SetColumn(frame, column);
            frame.Padding = new Thickness(0);
            // Clipping keeps the touch feedback inside the rounded corners.
            frame.IsClippedToBounds = true;
            frame.CornerRadius = GetResource<float>("ContentFrameCorners");
            frame.HasShadow = false;

            // Native ripple with one pulse is switched on only for Android; other platforms rely
            // on the pressed background colour set below.
            if (Device.RuntimePlatform == Device.Android)
            {
                TouchEffect.SetNativeAnimation(frame, true);
                TouchEffect.SetPulseCount(frame, 1);
            }

            frame.SetAppThemeColor(TouchEffect.NativeAnimationColorProperty,
                GetResource<Color>("RippleColorLight"),
                GetResource<Color>("RippleColorDark"));
            frame.SetAppThemeColor(TouchEffect.PressedBackgroundColorProperty,
                GetResource<Color>("RippleColorLight"),
                GetResource<Color>("RippleColorDark"));
            return frame;
        }

        /// <summary>
        /// Throws KeyNotFoundException when the key is absent from application resources, and
        /// InvalidCastException when the stored value is not of type T.
        /// </summary>
        private static T GetResource<T>(string key) => (T)Application.Current.Resources[key];
    }
}
