using GallaNix.Infrastructure.Helpers;
using GallaNix.Models;
using Xamarin.Forms;

namespace GallaNix.Infrastructure.Controls
{
    /// <summary>
    /// A label showing a statistic value: a duration in hours and minutes, a count as a number,
    /// and a dash for no value. Font size and colour are the label's own.
    /// </summary>
    public sealed class StatisticValueView : Label
    {
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(StatisticValueBase), typeof(StatisticValueView), propertyChanged: OnValueChanged);

        public StatisticValueView()
        {
            LineBreakMode = LineBreakMode.NoWrap;
            Text = GetText(null);
        }

        public StatisticValueBase Value
        {
            get => (StatisticValueBase)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        /// <summary>
        /// A zero duration reads "0"; a negative duration keeps its sign.
        /// </summary>
        public static string GetText(StatisticValueBase value)
        {
            switch (value)
            {
                case StatisticTimeSpanValue timeValue:
                    var text = StringHelper.GetHoursAndMinutesNominativeString(timeValue.Value);
                    return string.IsNullOrEmpty(text) ? "0" : text;
                case StatisticIntValue intValue:
                    return intValue.Value.ToString();
                default:
                    return "—";
            }
        }

        private static void OnValueChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (StatisticValueView)bindable;
            view.Text = GetText((StatisticValueBase)newValue);
        }
    }
}
