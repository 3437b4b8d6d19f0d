/*
 * Renders one sleep-norm row. Whenever the bindable Values model is set, the row's children are
 * rebuilt from scratch: a header label, then either a single statistic value or a "from … to …"
 * range, depending on whether the model's minimum and maximum are equal. Only five min/max
 * statistic kinds are recognized. Any other Values object yields a header-only row, and null
 * yields an empty row. Separately, toggling IsEnabled recolors the row's Label children between
 * primary and secondary theme colors, so both paths act on the same Children collection.
 */
using System.Linq;
using Xamarin.Core;
using Xamarin.Forms;
using GallaNix.Areas.SleepNorms.Models;
using Xamarin.Forms.Xaml;
using GallaNix.Areas.SleepStats.Models.Stats;
using GallaNix.Infrastructure.Controls;
using GallaNix.Models;
using GallaNix.Resources;

namespace GallaNix.Areas.SleepNorms.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SleepNormListItemRowView : StackLayout
    {
        public SleepNormListItemRowView()
        {
            // Loads the XAML-declared content; OnValuesChanged clears Children, so anything
            // declared there is replaced once a new Values is set.
            this.InitializeComponent();
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            // Only IsEnabled changes are handled here; every other property goes straight to the
            // base implementation.
            if (propertyName == IsEnabledProperty.PropertyName)
            {
                // Enabled rows use the primary color pair and disabled rows the secondary pair;
                // only direct children that are Labels are recolored.
                if (this.IsEnabled)
                {
                    foreach (var label in this.Children.OfType<Label>())
                    {
                        label.SetAppThemeColor(Label.TextColorProperty, Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark);
                    }
                }
                else
                {
                    foreach (var label in this.Children.OfType<Label>())
                    {
                        label.SetAppThemeColor(Label.TextColorProperty, Colors.SecondaryTextColorLight, Colors.SecondaryTextColorDark);
                    }
                }
            }

            // Calling the base afterwards keeps the normal property-change notification for
            // bindings and listeners.
            base.OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Defaults to null, binds one way, and routes every change through OnValuesChanged, which
        /// builds the row's content.
        /// </summary>
        public static readonly BindableProperty ValuesProperty =
            BindableProperty.Create("Values", typeof(SleepNormRowModel), typeof(SleepNormListItemRowView), null, BindingMode.OneWay, null, OnValuesChanged);

        public SleepNormRowModel Values
        {
            get { return (SleepNormRowModel)GetValue(ValuesProperty); }
            set { SetValue(ValuesProperty, value); }
        }

        /// <summary>
        /// Rebuilds the row on each change, and clearing first prevents duplicate children when
        /// Values is replaced. A null model leaves the row empty, without even a header.
        /// </summary>
        private static void OnValuesChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var parent = (SleepNormListItemRowView)bindable;
            parent.Children.Clear();

            if (newValue != null)
            {
                var model = (SleepNormRowModel)newValue;
                var header = new Label()
                {
                    Text = model.Header,
                    LineBreakMode = LineBreakMode.NoWrap,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                };
                // Bottom alignment keeps the header on the same lower edge as the words and value
                // views added after it.
                header.VerticalOptions = LayoutOptions.End;
                header.SetAppThemeColor(Label.TextColorProperty, Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark);
                parent.Children.Add(header);

                // Only these five min/max kinds are rendered; any other Values object leaves just
                // the header in the row.
                if (model.Values is SleepMinMax<NightSleepStatistic> ||
                    model.Values is SleepMinMax<DaySleepStatistic> ||
                    model.Values is SleepMinMax<TotalWakeStatistic> ||
                    model.Values is SleepMinMax<TotalSleepStatistic> ||
                    model.Values is SleepMinMax<DaySleepCountStatistic>)
                {

                    var min = default(View);
                    var max = default(View);

                    // Day-sleep counts carry integer values, so they are cast to
                    // StatisticIntValue; a value of another type throws InvalidCastException here.
                    if (model.Values is SleepMinMax<DaySleepCountStatistic> intMinMax)
                    {
                        var value1 = (StatisticIntValue)intMinMax.MinValue.Value;
                        var value2 = (StatisticIntValue)intMinMax.MaxValue.Value;

                        // Equal bounds collapse to one view. For example, min 2 and max 2 shows
                        // the header then 2, while min 1 and max 3 also fills max and shows
                        // header, From, 1, To, 3.
                        if (value1.Value == value2.Value)
                        {
                            min = CreateSingleView(value1);
                        }
                        else
                        {
                            min = CreateSingleView(value1);
                            max = CreateSingleView(value2);
                        }
                    }
                    else
                    {
                        // The remaining four kinds hold time spans; exactly one branch below
                        // matches because the outer check already limited the type.
                        var value1 = default(StatisticTimeSpanValue);
                        var value2 = default(StatisticTimeSpanValue);

                        if (model.Values is SleepMinMax<NightSleepStatistic> nightMinMax)
                        {
                            value1 = (StatisticTimeSpanValue)nightMinMax.MinValue.Value;
                            value2 = (StatisticTimeSpanValue)nightMinMax.MaxValue.Value;
                        }
                        else if (model.Values is SleepMinMax<DaySleepStatistic> dayMinMax)
                        {
                            value1 = (StatisticTimeSpanValue)dayMinMax.MinValue.Value;
                            value2 = (StatisticTimeSpanValue)dayMinMax.MaxValue.Value;
                        }
                        else if (model.Values is SleepMinMax<TotalWakeStatistic> wakeMinMax)
                        {
                            value1 = (StatisticTimeSpanValue)wakeMinMax.MinValue.Value;
                            value2 = (StatisticTimeSpanValue)wakeMinMax.MaxValue.Value;
                        }
                        else if (model.Values is SleepMinMax<TotalSleepStatistic> sleepMinMax)
                        {
                            value1 = (StatisticTimeSpanValue)sleepMinMax.MinValue.Value;
                            value2 = (StatisticTimeSpanValue)sleepMinMax.MaxValue.Value;
                        }

                        // Same collapse rule as for counts: identical durations display once, and
                        // differing ones display as a range.
                        if (value1.Value == value2.Value)
                        {
                            min = CreateSingleView(value1);
                        }
                        else
                        {
                            min = CreateSingleView(value1);
                            max = CreateSingleView(value2);
                        }
                    }

                    // Both views exist only when the bounds differ; max is never set without min,
                    // so the else branch covers the single-value case.
                    if (min != null && max != null)
                    {
                        var from = new Label()
                        {
                            Text = LocalizedResources.Common_From,
                        };
                        from.VerticalOptions = LayoutOptions.End;
                        from.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                        from.LineBreakMode = LineBreakMode.NoWrap;
                        from.SetAppThemeColor(Label.TextColorProperty, Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark);
                        parent.Children.Add(from);
                        parent.Children.Add(min);

                        var to = new Label()
                        {
                            Text = LocalizedResources.Common_To,
                        };
                        to.VerticalOptions = LayoutOptions.End;
                        to.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                        to.LineBreakMode = LineBreakMode.NoWrap;
                        to.SetAppThemeColor(Label.TextColorProperty, Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark);
                        parent.Children.Add(to);
                        parent.Children.Add(max);
                    }
                    else if (min != null)
                    {
                        parent.Children.Add(min);
                    }
                }
            }
        }

        /// <summary>
        /// Wraps one statistic in a StatisticValueView aligned to the bottom and given the same
        /// primary theme color pair as the labels, keyed by Label.TextColorProperty.
        /// </summary>
        private static View CreateSingleView(StatisticValueBase value)
        {
            var view = new StatisticValueView()
            {
                Value = value,
                VerticalOptions = LayoutOptions.End
            };

            view.SetAppThemeColor(Label.TextColorProperty, Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark);

            return view;
        }
    }
}
