using System;
using System.Globalization;
using NodaTime;
using GallaNix.Common.Types;
using GallaNix.Infrastructure.Element;
using Xamarin.Forms;

namespace GallaNix.Infrastructure.Controls
{
    public partial class TimeDataControl
    {
        public TimeDataControl()
        {
            BackgroundColor = Color.Transparent;
            InitializeComponent();
        }

        Instant LastElapsedTick;

        private void ElapsedTimeChange(object sender, EventArgs e)
        {
            var now = SystemClock.Instance.GetCurrentInstant();

            // Ticks less than five seconds after the last handled one are ignored.
            if ((now - LastElapsedTick) < Duration.FromSeconds(5)) return;
            try
            {
                // A null Start shows 00:00:00. The hh format wraps after 24 hours, so 25 h 3 min
                // reads 01:03:00.
                var text = (now - Start.GetValueOrDefault(now)).ToTimeSpan().ToString(@"hh\:mm\:ss", CultureInfo.InvariantCulture);
                ElapsedTime.Text = text;
                ElapsedTimeMini.Text = text;
                if (ElapsedTime.IsVisible)
                    ElapsedTime.Element().Show();

                if (ElapsedTimeMini.IsVisible)
                    ElapsedTimeMini.Element().Show();
            }
            finally
            {
                // Updated even on failure, so an exception still waits five seconds before the
                // next attempt.
                LastElapsedTick = now;
            }
        }
    }
}
