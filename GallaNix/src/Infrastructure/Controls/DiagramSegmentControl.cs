using GallaNix.Areas.SleepStats.Models.Diagram;
using GallaNix.Resources;
using System.Windows.Input;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using XamarinForms.Core.Helpers;

namespace GallaNix.Infrastructure.Controls
{
    /// <summary>
    /// A diagram bar segment whose background colour follows its sleep type and the app theme.
    /// Tapping it broadcasts its bound segment.
    /// </summary>
    public sealed class DiagramSegmentControl : ContentView
    {
        public DiagramSegmentControl()
        {
            // iOS shows a pressed background colour, while Android uses a single native ripple
            // pulse. Both take light and dark theme colours.
            DeviceHelper.OnPlatform(
                iOS: () => { this.SetAppThemeColor(TouchEffect.PressedBackgroundColorProperty, Colors.RippleColorLight, Colors.RippleColorDark); },
                Android: () => 
                {
                    TouchEffect.SetNativeAnimation(this, true);
                    TouchEffect.SetPulseCount(this, 1);
                    this.SetAppThemeColor(TouchEffect.NativeAnimationColorProperty, Colors.RippleColorLight, Colors.RippleColorDark); 
                });
            BackgroundColor = Color.Transparent;
            TouchEffect.SetCommand(this, TapCommand);
        }

        private ICommand TapCommand => new Command(OnTapCommand);

        private void OnTapCommand()
        {
            // If BindingContext is not a SleepDayDiagramSegment, the message is sent with null.
            EventAggregator.Current.SendMessage(EventAggregatorKeys.SelectSegmentInDiagramKey, BindingContext as SleepDayDiagramSegment);
        }

        public DiagramSegmentType SegmentType
        {
            get { return (DiagramSegmentType)GetValue(SegmentTypeProperty); }
            set { SetValue(SegmentTypeProperty, value); }
        }

        public static readonly BindableProperty SegmentTypeProperty =
            BindableProperty.Create("SegmentType", typeof(DiagramSegmentType), typeof(DiagramSegmentControl),
                defaultValue: DiagramSegmentType.None, propertyChanged: OnSegmentTypeChanged);

        private static void OnSegmentTypeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = ((DiagramSegmentControl)bindable);

            switch ((DiagramSegmentType)newValue)
            {
                case DiagramSegmentType.NightSleep:
                    control.SetAppThemeColor(BackgroundColorProperty, ColorsNew.NightBorderLight, ColorsNew.NightBorderDark);
                    break;
                case DiagramSegmentType.DaySleep:
                    control.SetAppThemeColor(BackgroundColorProperty, ColorsNew.DayBorderLight, ColorsNew.DayBorderDark);
                    break;
                case DiagramSegmentType.Wake:
                    control.SetAppThemeColor(BackgroundColorProperty, ColorsNew.WhitePageBackgroundLight, ColorsNew.InputControlDark);
                    break;
                // None resets to transparent. This clears any theme colour set by an earlier type,
                // so a recycled segment does not keep a stale colour.
                case DiagramSegmentType.None:
                    control.BackgroundColor = Color.Transparent;
                    break;
            }
        }
    }
}
