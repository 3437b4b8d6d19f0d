using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using static GallaNix.Infrastructure.Controls.EventBlockControl;

namespace GallaNix.Infrastructure.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventItemControl : Frame
    {
        public PresentationEventModel Data
        {
            get { return (PresentationEventModel)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }
        public static readonly BindableProperty DataProperty = BindableProperty.Create(nameof(Data), typeof(PresentationEventModel), typeof(EventItemControl), propertyChanged: OnDataChanged);
        private static void OnDataChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (EventItemControl)bindable;
            var val = (PresentationEventModel)newValue;
            // A null value leaves both labels showing the previous event's text, since nothing
            // here clears them.
            if (val != null)
            {
                // 24-hour, zero-padded time with the date part dropped, so 2:05 PM shows as
                // "14:05".
                control.lbl.Text = val.Date.ToString("HH:mm");
                control.lblComment.Text = val.Comment;
            }
        }
        public EventItemControl() => InitializeComponent();
    }
}
