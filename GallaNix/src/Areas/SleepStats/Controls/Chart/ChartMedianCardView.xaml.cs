/*
 * Frame-based card that exposes a string Title and a StatisticValueBase Value as bindable
 * properties, so they can be set through data binding; the constructor only builds the paired XAML
 * layout.
 */
using GallaNix.Models;
using Xamarin.Forms;

namespace GallaNix.Areas.SleepStats.Controls.Chart
{
    public partial class ChartMedianCardView : Frame
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create("Title", typeof(string), typeof(ChartMedianCardView), null);

        /// <summary>
        /// Both properties default to null, so the card holds no value until one is bound or
        /// assigned.
        /// </summary>
        public static readonly BindableProperty ValueProperty = BindableProperty.Create("Value", typeof(StatisticValueBase), typeof(ChartMedianCardView), null);

        public string Title { get { return (string)GetValue(TitleProperty); } set { SetValue(TitleProperty, value); } }
        public StatisticValueBase Value { get { return (StatisticValueBase)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }

        public ChartMedianCardView()
        {
            InitializeComponent();
        }
    }
}
