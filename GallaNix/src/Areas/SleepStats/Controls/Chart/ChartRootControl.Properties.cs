using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace GallaNix.Areas.SleepStats.Controls.Chart
{
    public partial class ChartRootControl : BaseSleepStatsControl
    {
        /// <summary>
        /// Each "Prev" value pairs with its metric for the previous period.
        /// </summary>
        public sealed class ChartDataItem
        {
            public DateTime Date { get; set; }
            public int? TotalSleepMinutes { get; set; }
            public int? TotalSleepMinutesPrev { get; set; }
            public int? DaySleepMinutes { get; set; }
            public int? DaySleepMinutesPrev { get; set; }
            public int? NightSleepMinutes { get; set; }
            public int? NightSleepMinutesPrev { get; set; }
            public int? WakeMinutes { get; set; }
            public int? WakeMinutesPrev { get; set; }
        }

        /// <summary>
        /// This default collection is created once in the static initializer, so every control that
        /// never sets ChartData shares the same instance. Items added to it would appear in all of
        /// them.
        /// </summary>
        public static readonly BindableProperty ChartDataProperty =
            BindableProperty.Create(nameof(ChartData), typeof(ObservableCollection<ChartDataItem>), typeof(ChartRootControl), new ObservableCollection<ChartDataItem>(), BindingMode.TwoWay);

        /// <summary>
        /// This default FormattedString is likewise one instance shared by all controls.
        /// </summary>
        public static readonly BindableProperty EndPickerHeaderProperty =
            BindableProperty.Create(nameof(EndPickerHeader), typeof(FormattedString), typeof(ChartRootControl), new FormattedString(), BindingMode.TwoWay);
    }
}
