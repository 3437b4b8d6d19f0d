/*
 * A StackLayout view that shows a comparison: a header saying "more by" or "less by" chosen from a
 * nullable sign, and a statistic value passed on to an inner control. Each of its two bindable
 * properties has a change callback that writes the new value straight into a child element built
 * from the XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using GallaNix.Models;
using GallaNix.Resources;

namespace GallaNix.Areas.SleepList.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SleepListDialogComparsionView : StackLayout
    {
        #region Fields

        public static readonly BindableProperty SignProperty = BindableProperty.Create("Sign", typeof(bool?), typeof(SleepListDialogComparsionView), propertyChanged: OnSignChanged);
        public static readonly BindableProperty ValueProperty = BindableProperty.Create("Value", typeof(StatisticValueBase), typeof(SleepListDialogComparsionView), propertyChanged: OnValueChanged);

        #endregion

        #region Constructor

        public SleepListDialogComparsionView()
        {
            // Creates lblHeader and ctrlValue, the children the change callbacks write to.
            InitializeComponent();
        }

        #endregion

        #region Bindable properties

        public bool? Sign
        {
            get => (bool?)GetValue(SignProperty);
            set => SetValue(SignProperty, value);
        }

        static void OnSignChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (SleepListDialogComparsionView)bindable;
            var value = (bool?)newValue;
            // True shows MoreBy and false shows LessBy. Null only hides the header; the text
            // branches leave IsVisible as it was.
            if (value.HasValue)
                control.lblHeader.Text = value.Value ? LocalizedResources.MoreBy : LocalizedResources.LessBy;
            else
                control.lblHeader.IsVisible = false;
        }

        public StatisticValueBase Value
        {
            get => (StatisticValueBase)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        static void OnValueChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (SleepListDialogComparsionView)bindable;
            var value = (StatisticValueBase)newValue;
            // The value is handed on as is, including null, with no conversion.
            control.ctrlValue.Value = value;
        }

        #endregion
    }
}
