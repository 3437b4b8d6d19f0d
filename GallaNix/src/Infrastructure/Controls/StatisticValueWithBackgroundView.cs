using GallaNix.Areas.SleepStats.Models.Stats.Base;
using GallaNix.Models;
using GallaNix.Resources;
using Xamarin.Forms;

namespace GallaNix.Infrastructure.Controls
{
    /// <summary>
    /// A statistic value on a badge whose colour follows the value's indicator: norm positive,
    /// above norm neutral, below norm negative, no indicator the input colour.
    /// </summary>
    public sealed class StatisticValueWithBackgroundView : Frame
    {
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(StatisticValueBase), typeof(StatisticValueWithBackgroundView), propertyChanged: OnValueChanged);

        private readonly StatisticValueView _value;

        public StatisticValueWithBackgroundView()
        {
            HasShadow = false;
            Padding = new Thickness(8, 4);
            CornerRadius = (float)Application.Current.Resources["ContentFrameCorners"];
            // End alignment lets the badge size to its text instead of stretching across the row.
            HorizontalOptions = LayoutOptions.End;

            _value = new StatisticValueView { FontSize = FontSizes.BodyFontSize, FontAttributes = FontAttributes.Bold };
            _value.SetAppThemeColor(Label.TextColorProperty, Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark);
            Content = _value;

            UpdateBackground(null);
        }

        public StatisticValueBase Value
        {
            get => (StatisticValueBase)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        private static void OnValueChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (StatisticValueWithBackgroundView)bindable;
            var value = (StatisticValueBase)newValue;
            // Text and background are set from the same value so they cannot disagree.
            view._value.Value = value;
            view.UpdateBackground(value);
        }

        private void UpdateBackground(StatisticValueBase value)
        {
            // A null value, a null ColorType and any other indicator all fall through to default,
            // giving the input colour.
            switch (value?.ColorType)
            {
                case IndicatorColorType.Norm:
                    this.SetAppThemeColor(BackgroundColorProperty, ColorsNew.PositiveBorderLight, ColorsNew.PositiveBorderDark);
                    break;
                case IndicatorColorType.GreatNorm:
                    this.SetAppThemeColor(BackgroundColorProperty, ColorsNew.NeutralBorderLight, ColorsNew.NeutralBorderDark);
                    break;
                case IndicatorColorType.LessNorm:
                    this.SetAppThemeColor(BackgroundColorProperty, ColorsNew.NegativeBorderLight, ColorsNew.NegativeBorderDark);
                    break;
                default:
                    this.SetAppThemeColor(BackgroundColorProperty, ColorsNew.InputControlLight, ColorsNew.InputControlDark);
                    break;
            }
        }
    }
}
