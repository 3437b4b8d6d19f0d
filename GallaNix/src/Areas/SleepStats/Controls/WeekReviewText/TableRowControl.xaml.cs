/*
 * Shows one table row made of a header, seven statistic slots and an optional median cell, all
 * driven by bindable properties. Setting Data copies the list entries into the child controls
 * ctrl0 to ctrl6 through a static change callback. Setting MedianValue shows or hides the median
 * container and fills it.
 */
using GallaNix.Models;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GallaNix.Areas.SleepStats.Controls.WeekReviewText
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TableRowControl : StackLayout
    {
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create("Header", typeof(string), typeof(TableRowControl), default(string));
        /// <summary>
        /// A change to Data runs OnDataChanged; replacing items inside the same list instance does
        /// not change the property, so it does not raise the callback.
        /// </summary>
        public static readonly BindableProperty DataProperty = BindableProperty.Create("Data", typeof(IList<StatisticValueBase>), typeof(TableRowControl), default(IList<StatisticValueBase>), propertyChanged: OnDataChanged);
        /// <summary>
        /// A change to MedianValue runs OnAverageValuesChanged, which toggles and fills the median
        /// cell.
        /// </summary>
        public static readonly BindableProperty MedianValueProperty = BindableProperty.Create("MedianValue", typeof(StatisticValueBase), typeof(TableRowControl), default(StatisticValueBase), propertyChanged: OnAverageValuesChanged);

        public TableRowControl()
        {
            InitializeComponent();
        }

        public string Header
        {
            get
            {
                return (string)this.GetValue(HeaderProperty);
            }
            set
            {
                this.SetValue(HeaderProperty, value);
            }
        }

        public IList<StatisticValueBase> Data
        {
            get
            {
                return (IList<StatisticValueBase>)this.GetValue(DataProperty);
            }
            set
            {
                this.SetValue(DataProperty, value);
            }
        }

		private static void OnDataChanged(BindableObject bindable, object oldValue, object newValue)
		{
            TableRowControl tableRowControl = (TableRowControl)bindable;
            IList<StatisticValueBase> data = (IList<StatisticValueBase>)newValue;

            // Only a non-null list of exactly seven items is applied, with index i going to ctrli.
            // Null or any other count, such as six items, leaves every slot showing its previous
            // value.
            if (data != null && data.Count == 7)
            {
                tableRowControl.ctrl0.Value = data[0];
                tableRowControl.ctrl1.Value = data[1];
                tableRowControl.ctrl2.Value = data[2];
                tableRowControl.ctrl3.Value = data[3];
                tableRowControl.ctrl4.Value = data[4];
                tableRowControl.ctrl5.Value = data[5];
                tableRowControl.ctrl6.Value = data[6];
            }
        }

        public StatisticValueBase MedianValue
        {
            get
            {
                return (StatisticValueBase)this.GetValue(MedianValueProperty);
            }
            set
            {
                this.SetValue(MedianValueProperty, value);
            }
        }

        private static void OnAverageValuesChanged(BindableObject bindable, object oldValue, object newValue)
        {
            TableRowControl tableRowControl = (TableRowControl)bindable;

            var medianValue = (StatisticValueBase)newValue;

            // A non-null median makes the container visible and assigns the value. Null hides the
            // container without clearing ctrlMedian.Value, so the old value stays behind the
            // hidden cell.
            if (medianValue != null)
            {
                tableRowControl.ctrlMedianContainer.IsVisible = true;
                tableRowControl.ctrlMedian.Value = medianValue;
            }
            else
			{
                tableRowControl.ctrlMedianContainer.IsVisible = false;
            }
        }
	}
}
