using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using GallaNix.Resources;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using XamarinForms.Core.Controls.Pickers;

namespace GallaNix.Infrastructure.Controls
{
    /// <summary>
    /// The time sibling of DatePickerControl: shows ContentView while a time is selected and
    /// PlaceholderView otherwise; a tap opens the time prompt and the accepted time, kept within
    /// MinimumTime..MaximumTime, becomes SelectedTime.
    /// </summary>
    public sealed class TimePickerControl : PickerBase
    {
        public static readonly BindableProperty SelectedTimeProperty =
            BindableProperty.Create(nameof(SelectedTime), typeof(TimeSpan?), typeof(TimePickerControl), null, BindingMode.TwoWay, propertyChanged: OnSelectedTimeChanged);

        public static readonly BindableProperty MinimumTimeProperty =
            BindableProperty.Create(nameof(MinimumTime), typeof(TimeSpan?), typeof(TimePickerControl));

        public static readonly BindableProperty MaximumTimeProperty =
            BindableProperty.Create(nameof(MaximumTime), typeof(TimeSpan?), typeof(TimePickerControl));

        private readonly Xamarin.Forms.ContentView _content = new Xamarin.Forms.ContentView();
        private readonly Xamarin.Forms.ContentView _placeholder = new Xamarin.Forms.ContentView();

        public TimePickerControl()
        {
            _content.SetBinding(Xamarin.Forms.ContentView.ContentProperty, new Binding(nameof(ContentView), source: this));
            _placeholder.SetBinding(Xamarin.Forms.ContentView.ContentProperty, new Binding(nameof(PlaceholderView), source: this));
            // Both hosts stay in Children; UpdateControl switches which one is visible rather than
            // swapping content.
            Children.Add(_content);
            Children.Add(_placeholder);

            // A tap anywhere on the control runs the base OpenPickerCommand.
            TouchEffect.SetCommand(this, OpenPickerCommand);
            TouchEffect.SetNormalBackgroundColor(this, Color.Transparent);
            this.SetAppThemeColor(TouchEffect.PressedBackgroundColorProperty, Colors.RippleColorLight, Colors.RippleColorDark);

            // The changed callback is not raised for the default null, so the initial visibility
            // is set here.
            UpdateControl();
        }

        public TimeSpan? SelectedTime
        {
            get => (TimeSpan?)GetValue(SelectedTimeProperty);
            set => SetValue(SelectedTimeProperty, value);
        }

        public TimeSpan? MinimumTime
        {
            get => (TimeSpan?)GetValue(MinimumTimeProperty);
            set => SetValue(MinimumTimeProperty, value);
        }

        public TimeSpan? MaximumTime
        {
            get => (TimeSpan?)GetValue(MaximumTimeProperty);
            set => SetValue(MaximumTimeProperty, value);
        }

        protected override async Task OnOpenPicker()
        {
            // The prompt opens on the current selection, or with no time when SelectedTime is
            // null.
            var result = await UserDialogs.Instance.TimePromptAsync(new TimePromptConfig
            {
                Title = Title,
                SelectedTime = SelectedTime
            });

            // A cancelled prompt leaves SelectedTime as it was and runs no command.
            if (!result.Ok)
            {
                return;
            }

            var time = result.SelectedTime;
            // Minimum is applied before maximum, so if the bounds cross, the maximum wins. With
            // 22:00..06:00, a pick of 23:00 becomes 06:00.
            if (MinimumTime.HasValue && time < MinimumTime.Value)
            {
                time = MinimumTime.Value;
            }

            if (MaximumTime.HasValue && time > MaximumTime.Value)
            {
                time = MaximumTime.Value;
            }

            SelectedTime = time;
            // Runs after SelectedTime is set, so the command sees the new time. It also runs when
            // the accepted time equals the old one.
            AcceptCommand?.Execute(null);
        }

        protected override void UpdateControl()
        {
            _content.IsVisible = SelectedTime.HasValue;
            _placeholder.IsVisible = !SelectedTime.HasValue;
        }

        private static void OnSelectedTimeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((TimePickerControl)bindable).UpdateControl();
        }
    }
}
