using GallaNix.Areas.SleepList.Models;
using GallaNix.Areas.SleepStats.Models.Stats.Base;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Infrastructure.Settings;
using GallaNix.Resources;
using Syncfusion.SfChart.XForms;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Core.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Colors = GallaNix.Resources.Colors;

namespace GallaNix.Areas.SleepStats.Controls.Chart
{
	public partial class ChartRootControl
	{
		#region Функции

		private int? GetMaximumValue()
		{
			int? maximumValue = null;

			// With no chart data the method returns null rather than a number.
			if (ChartData.Any())
			{
				// Each series maximum skips days without a value and stays null when no day has
				// one.
				var maximumValueTotal = ChartData.Any(x => x.TotalSleepMinutes != null)
					? ChartData.Where(x => x.TotalSleepMinutes != null).Max(x => x.TotalSleepMinutes)
					: null;

				var maximumValueNight = ChartData.Any(x => x.NightSleepMinutes != null)
					? ChartData.Where(x => x.NightSleepMinutes != null).Max(x => x.NightSleepMinutes)
					: null;

				var maximumValueDay = ChartData.Any(x => x.DaySleepMinutes != null)
					? ChartData.Where(x => x.DaySleepMinutes != null).Max(x => x.DaySleepMinutes)
					: null;

				var maximumValueWake = ChartData.Any(x => x.WakeMinutes != null)
					? ChartData.Where(x => x.WakeMinutes != null).Max(x => x.WakeMinutes)
					: null;

				// One shared maximum across total, wake, night and day, so all series use the same
				// scale.
				var primaryMaximum = maximumValueTotal.Max(maximumValueWake.Max(maximumValueNight.Max(maximumValueDay)));

				var maximumValueTotalLast = ChartData.Any(x => x.TotalSleepMinutesPrev != null)
					? ChartData.Where(x => x.TotalSleepMinutesPrev != null).Max(x => x.TotalSleepMinutesPrev)
					: null;

				var maximumValueNightLast = ChartData.Any(x => x.NightSleepMinutesPrev != null)
					? ChartData.Where(x => x.NightSleepMinutesPrev != null).Max(x => x.NightSleepMinutesPrev)
					: null;

				var maximumValueDayLast = ChartData.Any(x => x.DaySleepMinutesPrev != null)
					? ChartData.Where(x => x.DaySleepMinutesPrev != null).Max(x => x.DaySleepMinutesPrev)
					: null;

				var maximumValueWakeLast = ChartData.Any(x => x.WakeMinutesPrev != null)
					? ChartData.Where(x => x.WakeMinutesPrev != null).Max(x => x.WakeMinutesPrev)
					: null;

				// The maxima for the previous-period series are folded in too, so either period's
				// bars fit under the same limit.
				var lastMaximum = maximumValueTotalLast.Max(maximumValueWakeLast.Max(maximumValueNightLast.Max(maximumValueDayLast)));

				var finalMaximum = lastMaximum.Max(primaryMaximum);

				// Adds an hour of headroom above the tallest value so the top bar and its label
				// are not clipped; e.g. a peak of 540 minutes gives an axis maximum of 600. If
				// every series is null, the lifted addition keeps the result null.
				maximumValue = finalMaximum + 60;
			}

			return maximumValue;
		}

		/// <summary>
		/// Tints the current-period legend cards. A visible card gets its series color for border
		/// and background in each theme. A hidden card gets a transparent border and a neutral page
		/// or input background. These flags must match the ones in CheckSeriesVisibility, or a
		/// card's look will disagree with whether its series is shown.
		/// </summary>
		private void CheckCardState()
		{
			if (ChartSettings.IsTotalSleepVisible)
			{
				ctrlTotal.SetAppThemeColor(Xamarin.Forms.Frame.BorderColorProperty,
						ColorsNew.ChartTotalSleepLight,
						ColorsNew.ChartTotalSleepDark);

				// In the dark theme the background reuses the series color, not a separate
				// background shade.
				ctrlTotal.SetAppThemeColor(TouchEffect.NormalBackgroundColorProperty,
						ColorsNew.ChartTotalSleepBackgroundLight,
						ColorsNew.ChartTotalSleepDark);
			}
			else
			{
				// A hidden card's border is set straight to transparent, not through a theme pair,
				// because it looks the same in both themes.
				ctrlTotal.BorderColor = Xamarin.Forms.Color.Transparent;

				ctrlTotal.SetAppThemeColor(TouchEffect.NormalBackgroundColorProperty,
						Colors.PageBackgroundColorLight,
						ColorsNew.InputControlDark);
			}

			if (ChartSettings.IsNightSleepVisible)
			{
				ctrlNight.SetAppThemeColor(Xamarin.Forms.Frame.BorderColorProperty,
						ColorsNew.NightBorderLight,
						ColorsNew.NightBorderDark);

				ctrlNight.SetAppThemeColor(TouchEffect.NormalBackgroundColorProperty,
						ColorsNew.NightBackgroundLight,
						ColorsNew.NightBorderDark);
			}
			else
			{
				ctrlNight.BorderColor = Xamarin.Forms.Color.Transparent;

				ctrlNight.SetAppThemeColor(TouchEffect.NormalBackgroundColorProperty,
						Colors.PageBackgroundColorLight,
						ColorsNew.InputControlDark);
			}

			if (ChartSettings.IsDaySleepVisible)
			{
				ctrlDay.SetAppThemeColor(Xamarin.Forms.Frame.BorderColorProperty,
						ColorsNew.DayBorderLight,
						ColorsNew.DayBorderDark);

				ctrlDay.SetAppThemeColor(TouchEffect.NormalBackgroundColorProperty,
						ColorsNew.DayBackgroundLight,
						ColorsNew.DayBorderDark);
			}
			else
			{
				ctrlDay.BorderColor = Xamarin.Forms.Color.Transparent;

				ctrlDay.SetAppThemeColor(TouchEffect.NormalBackgroundColorProperty,
						Colors.PageBackgroundColorLight,
						ColorsNew.InputControlDark);
			}

			if (ChartSettings.IsWakeVisible)
			{
				ctrlWake.SetAppThemeColor(Xamarin.Forms.Frame.BorderColorProperty,
						ColorsNew.ChartWakeLight,
						ColorsNew.ChartWakeDark);

				ctrlWake.SetAppThemeColor(TouchEffect.NormalBackgroundColorProperty,
						ColorsNew.ChartWakeBackgroundLight,
						ColorsNew.ChartWakeDark);
			}
			else
			{
				ctrlWake.BorderColor = Xamarin.Forms.Color.Transparent;

				ctrlWake.SetAppThemeColor(TouchEffect.NormalBackgroundColorProperty,
						Colors.PageBackgroundColorLight,
						ColorsNew.InputControlDark);
			}
		}

		/// <summary>
		/// Same tinting as CheckCardState, but for the previous-period cards and their
		/// ForLastPeriod flags.
		/// </summary>
		private void CheckCardStateLast()
		{
			if (ChartSettings.IsTotalSleepForLastPeriodVisible)
			{
				ctrlTotalLast.SetAppThemeColor(Xamarin.Forms.Frame.BorderColorProperty,
						ColorsNew.ChartTotalSleepLight,
						ColorsNew.ChartTotalSleepDark);

				ctrlTotalLast.SetAppThemeColor(TouchEffect.NormalBackgroundColorProperty,
						ColorsNew.ChartTotalSleepBackgroundLight,
						ColorsNew.ChartTotalSleepDark);
			}
			else
			{
				ctrlTotalLast.BorderColor = Xamarin.Forms.Color.Transparent;

				ctrlTotalLast.SetAppThemeColor(TouchEffect.NormalBackgroundColorProperty,
						Colors.PageBackgroundColorLight,
						ColorsNew.InputControlDark);
			}

			if (ChartSettings.IsNightSleepForLastPeriodVisible)
			{
				ctrlNightLast.SetAppThemeColor(Xamarin.Forms.Frame.BorderColorProperty,
						ColorsNew.NightBorderLight,
						ColorsNew.NightBorderDark);

				ctrlNightLast.SetAppThemeColor(TouchEffect.NormalBackgroundColorProperty,
						ColorsNew.NightBackgroundLight,
						ColorsNew.NightBorderDark);
			}
			else
			{
				ctrlNightLast.BorderColor = Xamarin.Forms.Color.Transparent;

				ctrlNightLast.SetAppThemeColor(TouchEffect.NormalBackgroundColorProperty,
						Colors.PageBackgroundColorLight,
						ColorsNew.InputControlDark);
			}

			if (ChartSettings.IsDaySleepForLastPeriodVisible)
			{
				ctrlDayLast.SetAppThemeColor(Xamarin.Forms.Frame.BorderColorProperty,
						ColorsNew.DayBorderLight,
						ColorsNew.DayBorderDark);

				ctrlDayLast.SetAppThemeColor(TouchEffect.NormalBackgroundColorProperty,
						ColorsNew.DayBackgroundLight,
						ColorsNew.DayBorderDark);
			}
			else
			{
				ctrlDayLast.BorderColor = Xamarin.Forms.Color.Transparent;

				ctrlDayLast.SetAppThemeColor(TouchEffect.NormalBackgroundColorProperty,
						Colors.PageBackgroundColorLight,
						ColorsNew.InputControlDark);
			}

			if (ChartSettings.IsWakeForLastPeriodVisible)
			{
				ctrlWakeLast.SetAppThemeColor(Xamarin.Forms.Frame.BorderColorProperty,
						ColorsNew.ChartWakeLight,
						ColorsNew.ChartWakeDark);

				ctrlWakeLast.SetAppThemeColor(TouchEffect.NormalBackgroundColorProperty,
						ColorsNew.ChartWakeBackgroundLight,
						ColorsNew.ChartWakeDark);
			}
			else
			{
				ctrlWakeLast.BorderColor = Xamarin.Forms.Color.Transparent;

				ctrlWakeLast.SetAppThemeColor(TouchEffect.NormalBackgroundColorProperty,
						Colors.PageBackgroundColorLight,
						ColorsNew.InputControlDark);
			}
		}

		/// <summary>
		/// Shows or hides each series from the same settings flags that drive the legend cards. The
		/// Prev series follow the ForLastPeriod flags.
		/// </summary>
		private void CheckSeriesVisibility()
		{
			seriesTotal.IsVisible = ChartSettings.IsTotalSleepVisible;
			seriesNight.IsVisible = ChartSettings.IsNightSleepVisible;
			seriesDay.IsVisible = ChartSettings.IsDaySleepVisible;
			seriesWake.IsVisible = ChartSettings.IsWakeVisible;

			seriesTotalPrev.IsVisible = ChartSettings.IsTotalSleepForLastPeriodVisible;
			seriesNightPrev.IsVisible = ChartSettings.IsNightSleepForLastPeriodVisible;
			seriesDayPrev.IsVisible = ChartSettings.IsDaySleepForLastPeriodVisible;
			seriesWakePrev.IsVisible = ChartSettings.IsWakeForLastPeriodVisible;
		}

		private void ChartAxis_OnLabelCreated(object sender, ChartAxisLabelEventArgs e)
		{
			// Axis labels arrive as minute counts and are rewritten as hours and minutes; the
			// content must be numeric text or the parse throws.
			var timeSpan = TimeSpan.FromMinutes(double.Parse(e.LabelContent));
			e.LabelContent = StringHelper.GetHoursAndMinutesNominativeShortString(timeSpan);
		}

		private void SeriesTotal_OnDataMarkerLabelCreated(object sender, ChartDataMarkerLabelCreatedEventArgs e)
		{
			// Empty marker labels are left as they are; parsing an empty string would throw.
			if (!string.IsNullOrEmpty(e.DataMarkerLabel.Label))
			{
				// The raw label is a minute count, e.g. "90" becomes a 1 h 30 min string.
				var timeSpan = TimeSpan.FromMinutes(double.Parse(e.DataMarkerLabel.Label));
				e.DataMarkerLabel.Label = StringHelper.GetHoursAndMinutesNominativeShortString(timeSpan);
			}
		}

		#region Медиана

		/// <summary>
		/// Returns at most one value: the wake median, or an empty sequence when no statistic is
		/// produced, so the caller can bind it straight to a series.
		/// </summary>
		private static IEnumerable<TimeSpan> CalculateWakeMedian(IEnumerable<IDurationItem> sleeps)
		{
			var medianSleeps = new List<TimeSpan>();

			var medianWake = SleepListStatsHelper.GetTotalWakeStatistic(
				SleepStatsHelper.GetTotalWakes(sleeps),
				ageInMonth: 1);
			if (medianWake != null)
			{
				medianSleeps.Add(medianWake?.InnerValue ?? TimeSpan.Zero);
			}

			return medianSleeps;
		}

		/// <summary>
		/// Same shape as the wake median, using only the night sleeps.
		/// </summary>
		private static IEnumerable<TimeSpan> CalculateNightSleepMedian(IDurationItem[] sleeps)
		{
			var medianSleeps = new List<TimeSpan>();

			var medianSleep = SleepListStatsHelper.GetTotalNightSleepStatistic(
				SleepStatsHelper.GetNightSleeps(sleeps),
				ageInMonth: 1);
			if (medianSleep != null)
			{
				medianSleeps.Add(medianSleep?.InnerValue ?? TimeSpan.Zero);
			}

			return medianSleeps;
		}

		/// <summary>
		/// Same shape as the wake median, using only the day sleeps.
		/// </summary>
		private static IEnumerable<TimeSpan> CalculateDaySleepMedian(IDurationItem[] sleeps)
		{
			var medianSleeps = new List<TimeSpan>();

			var medianSleep = SleepListStatsHelper.GetTotalDaySleepStatistic(
				SleepStatsHelper.GetDaySleeps(sleeps),
				ageInMonth: 1);
			if (medianSleep != null)
			{
				medianSleeps.Add(medianSleep?.InnerValue ?? TimeSpan.Zero);
			}

			return medianSleeps;
		}

		/// <summary>
		/// Each of these duration helpers returns null instead of 0 when the summed duration is not
		/// positive.
		/// </summary>
		private static int? GetTotalSleepDurationInMinutes(IEnumerable<IDurationItem> sleeps)
		{
			return GetTotalMinutes(SleepStatsHelper.GetTotalSleepDuration(sleeps));
		}

		private static int? GetNightSleepDurationInMinutes(IEnumerable<IDurationItem> sleeps)
		{
			return GetTotalMinutes(SleepStatsHelper.GetNightSleepDuration(sleeps));
		}

		private static int? GetDaySleepDurationInMinutes(IEnumerable<IDurationItem> sleeps)
		{
			return GetTotalMinutes(SleepStatsHelper.GetDaySleepDuration(sleeps));
		}

		private static int? GetWakeDurationInMinutes(IEnumerable<IDurationItem> sleeps)
		{
			return GetTotalMinutes(SleepStatsHelper.GetTotalWakeDuration(sleeps));
		}

		private static IEnumerable<TimeSpan> CalculateTotalSleepMedian(IEnumerable<IDurationItem> durationItems)
		{
			var medianSleeps = new List<TimeSpan>();

			// Only items that are ISleep count toward the total-sleep median; other duration items
			// are filtered out.
			var medianSleep = SleepListStatsHelper.GetTotalSleepStatistic(durationItems.OfType<ISleep>(), 
				ageInMonth: 1);

			if (medianSleep != null)
			{
				medianSleeps.Add(medianSleep?.InnerValue ?? TimeSpan.Zero);
			}

			return medianSleeps;
		}

		private static int? GetTotalMinutes(TimeSpan totalSleepDuration)
		{
			// Zero or negative durations become null, so that day gets no point. The cast
			// truncates fractional minutes, e.g. 90.7 becomes 90.
			return totalSleepDuration.TotalMinutes > 0 ? (int?)totalSleepDuration.TotalMinutes : null;
		}
		#endregion

		#endregion
	}
}
