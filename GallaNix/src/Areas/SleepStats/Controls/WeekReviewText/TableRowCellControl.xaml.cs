using GallaNix.Areas.SleepStats.Models.Stats.Base;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Models;
using GallaNix.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamarinForms.Core.Helpers;
using Colors = GallaNix.Resources.Colors;

namespace GallaNix.Areas.SleepStats.Controls.WeekReviewText
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TableRowCellControl : Frame
	{
		public TableRowCellControl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Write-only: the cell keeps no value, it only redraws from the one given.
		/// </summary>
		public StatisticValueBase Value
		{
			set { OnValueChanged(value); }
		}

		private void OnValueChanged(StatisticValueBase value)
		{
			// Each assignment rebuilds the cell, so old labels are cleared before the new value's
			// labels are added.
			stk.Children.Clear();

			switch (value.ColorType)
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

			// The most derived type must come first if timespan or int values ever share a base
			// beyond StatisticValueBase; anything else falls to a single dash.
			switch (value)
			{
				case StatisticTimeSpanValue timeValue:
					{
						// TimeSpan.Hours stops at 23, so whole days are folded back in as 24 hours
						// each; 1 day 2 h 30 min gives 26 h and 30 min.
						var hours = timeValue.Value.Days * 24 + timeValue.Value.Hours;

						if (hours > 0)
						{
							stk.Children.Add(GetValueLabel(hours.ToString()));
							stk.Children.Add(GetStringLabel(StringHelper.GetHoursDurationNominative(hours)));
						}

						// A zero duration adds neither pair and leaves the stack empty, with no
						// dash; a duration under an hour shows minutes only, and whole hours show
						// no minutes.
						if (timeValue.Value.Minutes != 0)
						{
							stk.Children.Add(GetValueLabel(timeValue.Value.Minutes.ToString()));
							stk.Children.Add(GetStringLabel(StringHelper.GetMinutesDurationNominative(timeValue.Value.Minutes)));
						}
						break;
					}
				case StatisticIntValue intValue:
					stk.Children.Add(GetValueLabel(intValue.Value.ToString()));
					break;
				default:
					stk.Children.Add(GetEmptyLabel());
					break;
			};
		}

		private static Label GetValueLabel(string value)
		{
			var label = new Label()
			{
				FontAttributes = FontAttributes.Bold,
				InputTransparent = true,
				LineBreakMode = LineBreakMode.NoWrap,
				FontSize = DeviceHelper.OnPlatform(15, 14),
				Text = value,
			};
			label.SetAppThemeColor(Label.TextColorProperty, Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark);
			return label;
		}

		private static Label GetStringLabel(string value)
		{
			var labelString = new Label()
			{
				InputTransparent = true,
				LineBreakMode = LineBreakMode.TailTruncation,
				FontSize = DeviceHelper.OnPlatform(12, 13),
				Text = value,
				Margin = DeviceHelper.OnPlatform(new Thickness(0, -4, 0, 0), new Thickness(0,-8,0,0)),
			};
			labelString.SetAppThemeColor(Label.TextColorProperty, Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark);
			return labelString;
		}

		private static Label GetEmptyLabel()
		{
			var labelEmpty = new Label {LineBreakMode = LineBreakMode.NoWrap, FontSize = FontSizes.BodyFontSize, InputTransparent = true,
				FontAttributes = FontAttributes.Bold, Text = "-"};
			labelEmpty.SetAppThemeColor(Label.TextColorProperty, Colors.SecondaryTextColorLight, Colors.SecondaryTextColorDark);
			return labelEmpty;
		}
	}
}
