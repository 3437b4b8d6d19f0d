using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GallaNix.Areas.SleepList.Models;
using GallaNix.Areas.SleepStats.Models.Stats;
using GallaNix.Areas.SleepStats.Models.Stats.Base;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Infrastructure.Settings;
using GallaNix.Models;
using GallaNix.Models.Enums;
using GallaNix.Resources;
using ClosedXML.Excel;
using Xamarin.Essentials;

namespace GallaNix.Infrastructure.Services
{
	/// <summary>
	/// Builds one worksheet for the date range: column 1 holds row labels and each day takes one
	/// column from column 2 on, in date order.
	/// </summary>
	public sealed class ExcelReportService : IExcelReportService
	{
		private const int headerRow = 1;

		private const int wakeUpRow = 2;

		private readonly ISleepFacade _sleepFacade;

		private readonly IEventsFacade _eventsFacade;

        private readonly ICacheService _cacheService;

		public ExcelReportService(ISleepFacade sleepFacade, IEventsFacade eventsFacade, ICacheService cacheService)
		{
			_sleepFacade = sleepFacade;
			_eventsFacade = eventsFacade;
			_cacheService = cacheService;
		}
        
		/// <summary>
		/// Returns the full path of the saved .xlsx in the app cache directory. The file name comes
		/// only from the child's name and current age, so a second export on the same day
		/// overwrites the first.
		/// </summary>
		public string GenerateExcelFile(ExcelReportCriteria criteria)
		{
			XLWorkbook xLWorkbook = new XLWorkbook();
			IXLWorksheet iXLWorksheet = xLWorkbook.Worksheets.Add(string.Format("{0:dd.MM.yy} - {1:dd.MM.yy}", criteria.StartDate, criteria.EndDate));
			// Next day column; starts at 2 because column 1 holds the labels.
			int num = 2;
			int num2 = 2;
			Dictionary<DateTime, IList<IDurationItem>> dictionary = new Dictionary<DateTime, IList<IDurationItem>>();
			// Per day, the time of day the first present night sleep started, or null; this feeds
			// the bedtime row.
			Dictionary<DateTime, TimeSpan?> dictionary2 = new Dictionary<DateTime, TimeSpan?>();
			// Both ends are inclusive, so a range with StartDate equal to EndDate still gives one
			// column. If EndDate is before StartDate, no day columns are written.
			for (DateTime dateTime = criteria.StartDate; dateTime <= criteria.EndDate; dateTime = dateTime.AddDays(1.0))
			{
				IDurationItem[] collection = _sleepFacade.GenerateSleepList(new SleepListCriteria
				{
                    ChildId = _cacheService.SelectedChild.Id,
					Date = dateTime,
					WithFuture = false
				});
				dictionary.Add(dateTime, new List<IDurationItem>(collection));
			}
			// The largest number of present day sleeps and night sleeps on any single day. These
			// fix how many labelled rows exist, so every day fits in the same layout.
			int num3 = 0;
			int num4 = 0;
			foreach (KeyValuePair<DateTime, IList<IDurationItem>> item in dictionary)
			{
				item.Deconstruct(out var _, out var day);
				if (day.Any())
				{
					num3 = Math.Max(num3, day.Count((IDurationItem x) => x is ISleep && !x.IsNight && x.TimeState == SleepState.Present));
					num4 = Math.Max(num4, day.Count((IDurationItem x) => x is ISleep && x.IsNight && x.TimeState == SleepState.Present));
				}
			}
			iXLWorksheet.Cell(1, 1).Value = LocalizedResources.Date;
			iXLWorksheet.Cell(2, 1).Value = LocalizedResources.Common_Awakening;
			// Row layout for 2 day sleeps and 1 night sleep: day sleeps on rows 4 and 6, the night
			// sleep on row 8, wakes on rows 3, 5 and 7, and maxRow is 8.
			FillSleepAndWakesCount(num3, num4, iXLWorksheet, out var dayIndexes, out var nightIndexes, out var wakeIndexes, out var maxRow);
			int num5 = 0;
			foreach (KeyValuePair<DateTime, IList<IDurationItem>> item2 in dictionary)
			{
				item2.Deconstruct(out var key, out var day2);
				DateTime dateTime2 = key;
				IList<IDurationItem> list = day2;
				iXLWorksheet.Cell(1, num).Value = dateTime2;
				iXLWorksheet.Cell(1, num).Style.DateFormat.SetFormat("dd.MM.yy");
				iXLWorksheet.Cell(1, num).Style.Fill.BackgroundColor = XLColor.WhiteSmoke;
				// Falls back to row 3 only when the item is neither a sleep nor a wake.
				int num6 = 3;
				int num7 = (wakeIndexes.Any() ? wakeIndexes.First() : 0);
				int num8 = (dayIndexes.Any() ? dayIndexes.First() : 0);
				int num9 = (nightIndexes.Any() ? nightIndexes.First() : 0);
				// Sorted by start so that index 0 is the earliest item. Only that item can become
				// the morning wake-up cell.
				IDurationItem[] array = list.OrderBy((IDurationItem x) => x.StartTime).ToArray();
				bool flag = false;
				if (!dictionary2.ContainsKey(dateTime2))
				{
					dictionary2.Add(dateTime2, null);
				}
				// The first present night sleep, so a day with several night segments reports only
				// the earliest start as bedtime.
				IDurationItem durationItem = array.FirstOrDefault((IDurationItem x) => x.IsNight && x.TimeState == SleepState.Present);
				if (durationItem != null)
				{
					dictionary2[dateTime2] = durationItem.StartTime.TimeOfDay;
				}
				for (int num10 = 0; num10 < array.Length; num10++)
				{
					IDurationItem durationItem2 = array[num10];
					// A past night sleep at index 0 is the previous night ending this morning. Its
					// end time goes into the wake-up row instead of a sleep row.
					if (num10 == 0 && durationItem2 is ISleep { IsNight: true, TimeState: SleepState.Past } sleep)
					{
						DateTime? endTime = sleep.EndTime;
						if (endTime.HasValue)
						{
							DateTime? endTime2 = sleep.EndTime;
							DateTime dateTime3 = endTime2.Value;
							IXLCell iXLCell = iXLWorksheet.Cell(2, num);
							iXLCell.Value = dateTime3.ToString("HH:mm");
							iXLCell.Style.DateFormat.SetFormat("HH:mm");
							iXLCell.Style.Fill.BackgroundColor = XLColor.LightCornflowerBlue;
							iXLCell.Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
							iXLCell.Style.Border.OutsideBorderColor = XLColor.LightCornflowerBlue;
							continue;
						}
					}
					// A previous night at index 0 is never written to a sleep or wake row. It is
					// either the wake-up above or dropped when it has no end time.
					if (num10 <= 0 && durationItem2.TimeState == SleepState.Past)
					{
						continue;
					}
					// A day that starts with a nap has no morning wake, so its wake slot stays empty.
					if (num10 == 0 && !durationItem2.IsNight)
					{
						num7 += 2;
					}
					if (durationItem2 is ISleep sleepItem)
					{
						// Each kind advances in steps of 2 so that sleeps and wakes interleave on
						// alternating rows.
						num6 = (sleepItem.IsNight ? num9 : num8);
						if (sleepItem.IsNight)
						{
							num9 += 2;
							flag = true;
						}
						else
						{
							num8 += 2;
							flag = false;
						}
					}
					else if (durationItem2 is IWake)
					{
						// After a night sleep, the wake jumps to the row just above the next night
						// slot. This keeps night wakes lined up between night sleeps, not among
						// the day rows.
						if (flag && num7 < num9)
						{
							num7 = num9 - 1;
						}
						num6 = num7;
						// This value is tracked but never read after the loop.
						num5 = Math.Max(num5, num6);
						num7 += 2;
					}
					IXLCell iXLCell2 = iXLWorksheet.Cell(num6, num);
					string text = durationItem2.Duration.GetHoursAndMinutesNominativeShortString();
					if (ExcelReportSettings.ExcelReportWithStartTime)
					{
						DateTime? endTime2 = durationItem2.EndTime;
						// An item still running has no end, so the current clock time stands in
						// for its end.
						DateTime arg = endTime2 ?? DateTime.Now;
						string text2 = $"{durationItem2.StartTime:HH:mm}-{arg:HH:mm}";
						text = text + "  /" + text2 + "/";
					}
					iXLCell2.Value = text;
					if (ExcelReportSettings.ExcelReportWithStartTime)
					{
						// With the time range appended, the cell holds free text, so it is forced
						// to text instead of taking a time format.
						iXLCell2.SetDataType(XLDataType.Text);
					}
					else
					{
						iXLCell2.Style.DateFormat.SetFormat("HH:mm");
					}
					iXLCell2.Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
					iXLCell2.Style.Border.OutsideBorderColor = XLColor.LightGray;
					// Shading alternates by item index, not by row.
					iXLCell2.Style.Fill.BackgroundColor = ((num10 % 2 == 0) ? XLColor.WhiteSmoke : XLColor.White);
				}
				num++;
			}
			num2 = Math.Max(num2, num);
			// The bedtime row sits right under the last sleep/wake row.
			maxRow++;
			iXLWorksheet.Cell(maxRow, 1).Value = LocalizedResources.Sleep_begin;
			// Relies on the dictionary enumerating in insertion order, so i + 2 matches the day's
			// column. Both dictionaries were filled in the same date order.
			for (int i = 0; i < dictionary2.Count; i++)
			{
				if (dictionary2.ElementAt(i).Value.HasValue)
				{
					IXLCell iXLCell3 = iXLWorksheet.Cell(maxRow, i + 2);
					iXLCell3.Value = StringHelper.GetHoursAndMinutesNominativeShortString(dictionary2.ElementAt(i).Value.Value);
					iXLCell3.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;
					iXLCell3.Style.DateFormat.SetFormat("HH:mm");
					iXLCell3.Style.Fill.BackgroundColor = XLColor.LightCornflowerBlue;
					iXLCell3.Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
					iXLCell3.Style.Border.OutsideBorderColor = XLColor.LightCornflowerBlue;
				}
			}
			int ageInMonth = AgeHelper.GetAgeInMonth(_cacheService.SelectedChild.Birthday);
			FillStatsRows(maxRow, iXLWorksheet, dictionary, ageInMonth);
			iXLWorksheet.Column(1).Width = 18.0;
			iXLWorksheet.Column(1).SetDataType(XLDataType.Text);
			iXLWorksheet.Column(1).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;
			for (int j = 2; j <= num2; j++)
			{
				iXLWorksheet.Column(j).Width = ((!ExcelReportSettings.ExcelReportWithStartTime) ? 8 : 16);
				iXLWorksheet.Column(j).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;
			}
			string ageStringInYearsMonthDays = AgeHelper.GetAgeStringInYearsMonthDays(_cacheService.SelectedChild.Birthday, DateTime.Today, "_");
			string fileName = _cacheService.SelectedChild.Name + "_" + ageStringInYearsMonthDays;
			string text3 = Path.Combine(FileSystem.CacheDirectory, fileName + ".xlsx");
			xLWorkbook.SaveAs(text3);
			return text3;
		}

		private static void FillSleepAndWakesCount(int maxDaySleepCount, int maxNightSleepCount, IXLWorksheet worksheet, out List<int> dayIndexes, out List<int> nightIndexes, out List<int> wakeIndexes, out int maxRow)
		{
			wakeIndexes = new List<int>();
			dayIndexes = new List<int>();
			nightIndexes = new List<int>();
			for (int i = 0; i < maxDaySleepCount; i++)
			{
				dayIndexes.Add(4 + i * 2);
			}
			int num = 2;
			if (dayIndexes.Any())
			{
				num = dayIndexes.Last();
			}
			for (int j = 0; j < maxNightSleepCount; j++)
			{
				// Night rows start 2 below the last day row, or at row 4 when there are no day
				// sleeps, so the first night slot follows the first wake row.
				nightIndexes.Add(num + 1 + 1 + j * 2);
			}
			for (int k = 0; k < maxDaySleepCount + maxNightSleepCount; k++)
			{
				wakeIndexes.Add(3 + k * 2);
			}
			int num2 = 1;
			int num3 = 1;
			maxRow = 3;
			// Scans rows 3 to 2 × (day + night) + 2. That is exactly the range the three index
			// lists cover, so every slot gets a label.
			for (int l = 3; l <= (maxNightSleepCount + maxDaySleepCount) * 2 + 2; l++)
			{
				if (dayIndexes.Contains(l))
				{
					worksheet.Cell(l, 1).Value = LocalizedResources.DaySleep + " " + num2;
					num2++;
					maxRow = Math.Max(maxRow, l);
				}
				else if (nightIndexes.Contains(l))
				{
					worksheet.Cell(l, 1).Value = LocalizedResources.NightSleep + " " + num3;
					num3++;
					maxRow = Math.Max(maxRow, l);
				}
				else if (wakeIndexes.Contains(l))
				{
					worksheet.Cell(l, 1).Value = LocalizedResources.Wake;
					maxRow = Math.Max(maxRow, l);
				}
			}
		}

		/// <summary>
		/// Writes the totals block. It starts one blank row below the bedtime row, and each
		/// statistic row uses the same day-column order as the sleep rows.
		/// </summary>
		private void FillStatsRows(int maxSleepOrWakeRow, IXLWorksheet ws, Dictionary<DateTime, IList<IDurationItem>> sleepDictionary, int ageInMonth)
		{
			maxSleepOrWakeRow += 2;
			ws.Cell(maxSleepOrWakeRow, 1).Value = LocalizedResources.Sum;
			maxSleepOrWakeRow++;
			int num = 2;
			ws.Cell(maxSleepOrWakeRow, 1).Value = LocalizedResources.DaySleep;
			foreach (KeyValuePair<DateTime, IList<IDurationItem>> item in sleepDictionary)
			{
				DaySleepStatistic totalDaySleepStatistic = SleepListStatsHelper.GetTotalDaySleepStatistic(item.Value, ageInMonth);
				// A null statistic leaves that day's cell empty.
				if (totalDaySleepStatistic != null)
				{
					IXLCell iXLCell = ws.Cell(maxSleepOrWakeRow, num);
					iXLCell.Value = totalDaySleepStatistic.InnerValue.GetHoursAndMinutesNominativeShortString();
					iXLCell.Style.DateFormat.SetFormat("HH:mm");
					iXLCell.Style.Fill.BackgroundColor = XLColor.FromArgb(252, 227, 189);
					iXLCell.Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
					iXLCell.Style.Border.OutsideBorderColor = XLColor.FromArgb(252, 227, 189);
				}
				num++;
			}
			maxSleepOrWakeRow++;
			num = 2;
			ws.Cell(maxSleepOrWakeRow, 1).Value = LocalizedResources.NightSleep;
			foreach (KeyValuePair<DateTime, IList<IDurationItem>> item2 in sleepDictionary)
			{
				NightSleepStatistic totalNightSleepStatistic = SleepListStatsHelper.GetTotalNightSleepStatistic(item2.Value, ageInMonth);
				if (totalNightSleepStatistic != null)
				{
					IXLCell iXLCell2 = ws.Cell(maxSleepOrWakeRow, num);
					iXLCell2.Value = totalNightSleepStatistic.InnerValue.GetHoursAndMinutesNominativeShortString();
					iXLCell2.Style.DateFormat.SetFormat("HH:mm");
					iXLCell2.Style.Fill.BackgroundColor = XLColor.FromArgb(192, 202, 229);
					iXLCell2.Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
					iXLCell2.Style.Border.OutsideBorderColor = XLColor.FromArgb(192, 202, 229);
				}
				num++;
			}
			maxSleepOrWakeRow++;
			num = 2;
			ws.Cell(maxSleepOrWakeRow, 1).Value = LocalizedResources.DaySleep + "+" + LocalizedResources.NightSleep;
			foreach (KeyValuePair<DateTime, IList<IDurationItem>> item3 in sleepDictionary)
			{
				TimeSpanSleepWithNormStatisticBase totalSleepStatistic = SleepListStatsHelper.GetTotalSleepStatistic(item3.Value, ageInMonth);
				if (totalSleepStatistic != null)
				{
					IXLCell iXLCell3 = ws.Cell(maxSleepOrWakeRow, num);
					iXLCell3.Value = totalSleepStatistic.InnerValue.GetHoursAndMinutesNominativeShortString();
					iXLCell3.Style.DateFormat.SetFormat("HH:mm");
					iXLCell3.Style.Fill.BackgroundColor = XLColor.FromArgb(214, 207, 220);
					iXLCell3.Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
					iXLCell3.Style.Border.OutsideBorderColor = XLColor.FromArgb(214, 207, 220);
				}
				num++;
			}
			maxSleepOrWakeRow++;
			num = 2;
			ws.Cell(maxSleepOrWakeRow, 1).Value = LocalizedResources.Wake;
			foreach (KeyValuePair<DateTime, IList<IDurationItem>> item4 in sleepDictionary)
			{
				TotalWakeStatistic totalWakeStatistic = SleepListStatsHelper.GetTotalWakeStatistic(item4.Value, ageInMonth);
				if (totalWakeStatistic != null)
				{
					IXLCell iXLCell4 = ws.Cell(maxSleepOrWakeRow, num);
					iXLCell4.Value = totalWakeStatistic.InnerValue.GetHoursAndMinutesNominativeShortString();
					iXLCell4.Style.DateFormat.SetFormat("HH:mm");
					iXLCell4.Style.Fill.BackgroundColor = XLColor.FromArgb(243, 206, 205);
					iXLCell4.Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
					iXLCell4.Style.Border.OutsideBorderColor = XLColor.FromArgb(243, 206, 205);
				}
				num++;
			}
			maxSleepOrWakeRow++;
			num = 2;
			ws.Cell(maxSleepOrWakeRow, 1).Value = LocalizedResources.Total;
			foreach (KeyValuePair<DateTime, IList<IDurationItem>> item5 in sleepDictionary)
			{
				TotalSleepAndWakeStatistic totalSleepAndWakeStatistic = SleepListStatsHelper.GetTotalSleepAndWakeStatistic(item5.Value);
				if (totalSleepAndWakeStatistic != null)
				{
					IXLCell iXLCell5 = ws.Cell(maxSleepOrWakeRow, num);
					iXLCell5.Value = totalSleepAndWakeStatistic.InnerValue.GetHoursAndMinutesNominativeShortString();
					iXLCell5.Style.DateFormat.SetFormat("HH:mm");
					iXLCell5.Style.Fill.BackgroundColor = XLColor.FromArgb(190, 232, 223);
					iXLCell5.Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
					iXLCell5.Style.Border.OutsideBorderColor = XLColor.FromArgb(190, 232, 223);
				}
				num++;
			}
			// A blank row separates the duration totals from the count rows.
			maxSleepOrWakeRow += 2;
			num = 2;
			ws.Cell(maxSleepOrWakeRow, 1).Value = LocalizedResources.Night_Awakening;
			foreach (KeyValuePair<DateTime, IList<IDurationItem>> item6 in sleepDictionary)
			{
				int num2 = 0;
				NightSleepCountStatistic nightSleepCountStatistic = SleepListStatsHelper.GetNightSleepCountStatistic(item6.Value);
				if (nightSleepCountStatistic != null && nightSleepCountStatistic.InnerValue > 0)
				{
					num2 = nightSleepCountStatistic.InnerValue;
				}
				int num3 = 0;
				// Event type 0 is counted per present night sleep and added to the night sleep
				// count.
				foreach (ISleep item7 in item6.Value.OfType<ISleep>().Where((ISleep x) => x.IsNight && x.TimeState == SleepState.Present))
				{
					num3 += _eventsFacade.GetEventCountByType(item7.Id, 0);
				}
				// One is subtracted, so n night segments count as n − 1 wakings between them. For
				// example, 3 segments and 1 event give 3. A result of 0 or less leaves the cell
				// blank.
				int num4 = num3 + num2 - 1;
				if (num4 > 0)
				{
					ws.Cell(maxSleepOrWakeRow, num).Value = num4.ToString();
				}
				num++;
			}
			maxSleepOrWakeRow++;
			num = 2;
			ws.Cell(maxSleepOrWakeRow, 1).Value = LocalizedResources.Feeding_Night;
			foreach (KeyValuePair<DateTime, IList<IDurationItem>> item8 in sleepDictionary)
			{
				int num5 = 0;
				foreach (ISleep item9 in item8.Value.OfType<ISleep>().Where((ISleep x) => x.IsNight && x.TimeState == SleepState.Present))
				{
					// Event type 1 is counted per present night sleep as night feedings.
					num5 += _eventsFacade.GetEventCountByType(item9.Id, 1);
				}
				if (num5 > 0)
				{
					ws.Cell(maxSleepOrWakeRow, num).Value = num5.ToString();
				}
				num++;
			}
		}

		public sealed class ExcelReportCriteria
		{
			public DateTime StartDate { get; set; }

			public DateTime EndDate { get; set; }
		}
	}
}
