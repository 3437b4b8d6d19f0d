/*
 * Displays a single sleep record in three labels. Setting the bindable Sleep property triggers
 * OnSleepChanged, which picks a finished or in-progress layout depending on whether the record has
 * an end time. It then writes a header, the sleep's duration and an elapsed-time text measured
 * against DateTime.Now.
 */
namespace GallaNix.Areas.SleepEditor.Controls
{
    using System;
    using GallaNix.DAL.Models.Sleeps;
    using GallaNix.Infrastructure.Helpers;
    using Xamarin.Core.Helpers;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LastSleepControl : ContentView
    {
        public LastSleepControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// One-way bindable property with a null default; OnSleepChanged is its property-changed
        /// callback, so the labels are filled only when a new value is assigned.
        /// </summary>
        public static readonly BindableProperty SleepProperty =
            BindableProperty.Create("Sleep",
                typeof(SleepItemDb),
                typeof(LastSleepControl),
                default(SleepItemDb),
                BindingMode.OneWay,
                null,
                OnSleepChanged);

        public SleepItemDb Sleep
        {
            get
            {
                return (SleepItemDb)GetValue(SleepProperty);
            }

            set
            {
                this.SetValue(SleepProperty, value);
            }
        }

        /// <summary>
        /// The texts are computed once, from DateTime.Now at the moment of the change; nothing in
        /// this control refreshes them later.
        /// </summary>
        private static void OnSleepChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (LastSleepControl)bindable;
            var sleep = (SleepItemDb)newValue;

            // A null Sleep leaves the labels holding whatever text they already had.
            if (sleep != null)
            {
                // A null EndTime marks a sleep that is still in progress.
                if (sleep.EndTime != null)
                {
                    // last sleep is over
                    var sleepDurationText = $"{TimeSpanHelper.GetDuration(sleep.StartTime, sleep.EndTime.Value).GetHoursAndMinutesNominativeString()}";
                    // Time elapsed since waking: for example, an end at 06:30 viewed at 09:15
                    // gives a 2h45m span, which is formatted and then followed by the suffix.
                    var intervalText = $"{TimeSpanHelper.GetDuration(sleep.EndTime.Value, DateTime.Now).GetHoursAndMinutesNominativeString()}";

                    control.lblHeader.Text = "Последний сон:";
                    control.lblDuration.Text = $"{sleepDurationText}";
                    control.lblPast.Text = $"{intervalText} назад";
                }
                else
                {
                    // sleep is in progress
                    var sleepDurationText = $"{TimeSpanHelper.GetDuration(sleep.StartTime, DateTime.Now).GetHoursAndMinutesNominativeString()}";
                    var currentTimeText = TimeSpanHelper.GetDuration(DateTime.Now, DateTime.Now).GetHoursAndMinutesNominativeString();

                    control.lblHeader.Text = "Текущий сон:";
                    control.lblDuration.Text = $"{sleepDurationText}";
                    control.lblPast.Text = $"{currentTimeText} назад";
                }
            }
        }
    }
}
