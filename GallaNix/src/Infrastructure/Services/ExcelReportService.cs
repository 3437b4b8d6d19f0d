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
			XLWorkbook workbook = new XLWorkbook();
			IXLWorksheet worksheet = workbook.Worksheets.Add(string.Format("{0:dd.MM.yy} - {1:dd.MM.yy}", criteria.StartDate, criteria.EndDate));
			// Next day column; starts at 2 because column 1 holds the labels.
			int column = 2;
			int endColumn = 2;
			Dictionary<DateTime, IList<IDurationItem>> sleepsByDay = new Dictionary<DateTime, IList<IDurationItem>>();
			// Per day, the time of day the first present night sleep started, or null; this feeds
			// the bedtime row.
			Dictionary<DateTime, TimeSpan?> nightStartByDay = new Dictionary<DateTime, TimeSpan?>();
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
				sleepsByDay.Add(dateTime, new List<IDurationItem>(collection));
			}
			// The largest number of present day sleeps and night sleeps on any single day. These
			// fix how many labelled rows exist, so every day fits in the same layout.
			int maxDaySleepCount = 0;
			int maxNightSleepCount = 0;
			foreach (KeyValuePair<DateTime, IList<IDurationItem>> item in sleepsByDay)
			{
				item.Deconstruct(out var _, out var day);
				if (day.Any())
				{
					maxDaySleepCount = Math.Max(maxDaySleepCount, day.Count((IDurationItem x) => x is ISleep && !x.IsNight && x.TimeState == SleepState.Present));
					maxNightSleepCount = Math.Max(maxNightSleepCount, day.Count((IDurationItem x) => x is ISleep && x.IsNight && x.TimeState == SleepState.Present));
				}
			}
			worksheet.Cell(headerRow, 1).Value = LocalizedResources.Date;
			worksheet.Cell(wakeUpRow, 1).Value = LocalizedResources.Common_Awakening;
			// Row layout for 2 day sleeps and 1 night sleep: day sleeps on rows 4 and 6, the night
			// sleep on row 8, wakes on rows 3, 5 and 7, and maxRow is 8.
			FillSleepAndWakesCount(maxDaySleepCount, maxNightSleepCount, worksheet, out var dayIndexes, out var nightIndexes, out var wakeIndexes, out var maxRow);
			int lastWakeRow = 0;
			foreach (KeyValuePair<DateTime, IList<IDurationItem>> dayEntry in sleepsByDay)
			{
				dayEntry.Deconstruct(out var date, out var items);
				worksheet.Cell(headerRow, column).Value = date;
				worksheet.Cell(headerRow, column).Style.DateFormat.SetFormat("dd.MM.yy");
				worksheet.Cell(headerRow, column).Style.Fill.BackgroundColor = XLColor.WhiteSmoke;
				// Falls back to row 3 only when the item is neither a sleep nor a wake.
				int row = 3;
				int wakeRow = (wakeIndexes.Any() ? wakeIndexes.First() : 0);
				int daySleepRow = (dayIndexes.Any() ? dayIndexes.First() : 0);
				int nightSleepRow = (nightIndexes.Any() ? nightIndexes.First() : 0);
				// Sorted by start so that index 0 is the earliest item. Only that item can become
				// the morning wake-up cell.
				IDurationItem[] itemsByStart = items.OrderBy((IDurationItem x) => x.StartTime).ToArray();
				bool afterNightSleep = false;
				if (!nightStartByDay.ContainsKey(date))
				{
					nightStartByDay.Add(date, null);
				}
				// The first present night sleep, so a day with several night segments reports only
				// the earliest start as bedtime.
				IDurationItem firstNightSleep = itemsByStart.FirstOrDefault((IDurationItem x) => x.IsNight && x.TimeState == SleepState.Present);
				if (firstNightSleep != null)
				{
					nightStartByDay[date] = firstNightSleep.StartTime.TimeOfDay;
				}
				for (int index = 0; index < itemsByStart.Length; index++)
				{
					IDurationItem item = itemsByStart[index];
					// A past night sleep at index 0 is the previous night ending this morning. Its
					// end time goes into the wake-up row instead of a sleep row.
					if (index == 0 && item is ISleep { IsNight: true, TimeState: SleepState.Past } sleep)
					{
						if (sleep.EndTime.HasValue)
						{
							IXLCell wakeUpCell = worksheet.Cell(wakeUpRow, column);
							wakeUpCell.Value = sleep.EndTime.Value.ToString("HH:mm");
							wakeUpCell.Style.DateFormat.SetFormat("HH:mm");
							wakeUpCell.Style.Fill.BackgroundColor = XLColor.LightCornflowerBlue;
							wakeUpCell.Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
							wakeUpCell.Style.Border.OutsideBorderColor = XLColor.LightCornflowerBlue;
							continue;
						}
					}
					// A previous night at index 0 is never written to a sleep or wake row. It is
					// either the wake-up above or dropped when it has no end time.
					if (index <= 0 && item.TimeState == SleepState.Past)
					{
						continue;
					}
					// A day that starts with a nap has no morning wake, so its wake slot stays empty.
					if (index == 0 && !item.IsNight)
					{
						wakeRow += 2;
					}
					if (item is ISleep sleepItem)
					{
						// Each kind advances in steps of 2 so that sleeps and wakes interleave on
						// alternating rows.
						row = (sleepItem.IsNight ? nightSleepRow : daySleepRow);
						if (sleepItem.IsNight)
						{
							nightSleepRow += 2;
							afterNightSleep = true;
						}
						else
						{
							daySleepRow += 2;
							afterNightSleep = false;
						}
					}
					else if (item is IWake)
					{
						// After a night sleep, the wake jumps to the row just above the next night
						// slot. This keeps night wakes lined up between night sleeps, not among
						// the day rows.
						if (afterNightSleep && wakeRow < nightSleepRow)
						{
							wakeRow = nightSleepRow - 1;
						}
						row = wakeRow;
						// This value is tracked but never read after the loop.
						lastWakeRow = Math.Max(lastWakeRow, row);
						wakeRow += 2;
					}
					IXLCell cell = worksheet.Cell(row, column);
					string text = item.Duration.GetHoursAndMinutesNominativeShortString();
					if (ExcelReportSettings.ExcelReportWithStartTime)
					{
						// An item still running has no end, so the current clock time stands in
						// for its end.
						DateTime end = item.EndTime ?? DateTime.Now;
						string timeRange = $"{item.StartTime:HH:mm}-{end:HH:mm}";
						text = text + "  /" + timeRange + "/";
					}
					cell.Value = text;
					if (ExcelReportSettings.ExcelReportWithStartTime)
					{
						// With the time range appended, the cell holds free text, so it is forced
						// to text instead of taking a time format.
						cell.SetDataType(XLDataType.Text);
					}
					else
					{
						cell.Style.DateFormat.SetFormat("HH:mm");
					}
					cell.Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
					cell.Style.Border.OutsideBorderColor = XLColor.LightGray;
					// Shading alternates by item index, not by row.
					cell.Style.Fill.BackgroundColor = ((index % 2 == 0) ? XLColor.WhiteSmoke : XLColor.White);
				}
				column++;
			}
			endColumn = Math.Max(endColumn, column);
			// The bedtime row sits right under the last sleep/wake row.
			maxRow++;
			worksheet.Cell(maxRow, 1).Value = LocalizedResources.Sleep_begin;
			// Relies on nightStartByDay enumerating in insertion order, so i + 2 matches the day's
			// column. Both dictionaries were filled in the same date order.
			for (int i = 0; i < nightStartByDay.Count; i++)
			{
				if (nightStartByDay.ElementAt(i).Value.HasValue)
				{
					IXLCell bedtimeCell = worksheet.Cell(maxRow, i + 2);
					bedtimeCell.Value = StringHelper.GetHoursAndMinutesNominativeShortString(nightStartByDay.ElementAt(i).Value.Value);
					bedtimeCell.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;
					bedtimeCell.Style.DateFormat.SetFormat("HH:mm");
					bedtimeCell.Style.Fill.BackgroundColor = XLColor.LightCornflowerBlue;
					bedtimeCell.Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
					bedtimeCell.Style.Border.OutsideBorderColor = XLColor.LightCornflowerBlue;
				}
			}
			int ageInMonth = AgeHelper.GetAgeInMonth(_cacheService.SelectedChild.Birthday);
			FillStatsRows(maxRow, worksheet, sleepsByDay, ageInMonth);
			worksheet.Column(1).Width = 18.0;
			worksheet.Column(1).SetDataType(XLDataType.Text);
			worksheet.Column(1).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;
			for (int j = 2; j <= endColumn; j++)
			{
				worksheet.Column(j).Width = ((!ExcelReportSettings.ExcelReportWithStartTime) ? 8 : 16);
				worksheet.Column(j).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;
			}
			string ageStringInYearsMonthDays = AgeHelper.GetAgeStringInYearsMonthDays(_cacheService.SelectedChild.Birthday, DateTime.Today, "_");
			string fileName = _cacheService.SelectedChild.Name + "_" + ageStringInYearsMonthDays;
			string filePath = Path.Combine(FileSystem.CacheDirectory, fileName + ".xlsx");
			workbook.SaveAs(filePath);
			return filePath;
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
			int lastDayRow = wakeUpRow;
			if (dayIndexes.Any())
			{
				lastDayRow = dayIndexes.Last();
			}
			for (int j = 0; j < maxNightSleepCount; j++)
			{
				// Night rows start 2 below the last day row, or at row 4 when there are no day
				// sleeps, so the first night slot follows the first wake row.
				nightIndexes.Add(lastDayRow + 1 + 1 + j * 2);
			}
			for (int k = 0; k < maxDaySleepCount + maxNightSleepCount; k++)
			{
				wakeIndexes.Add(3 + k * 2);
			}
			int daySleepNumber = 1;
			int nightSleepNumber = 1;
			maxRow = 3;
			// Scans rows 3 to 2 × (day + night) + 2. That is exactly the range the three index
			// lists cover, so every slot gets a label.
			for (int l = 3; l <= (maxNightSleepCount + maxDaySleepCount) * 2 + 2; l++)
			{
				if (dayIndexes.Contains(l))
				{
					worksheet.Cell(l, 1).Value = LocalizedResources.DaySleep + " " + daySleepNumber;
					daySleepNumber++;
					maxRow = Math.Max(maxRow, l);
				}
				else if (nightIndexes.Contains(l))
				{
					worksheet.Cell(l, 1).Value = LocalizedResources.NightSleep + " " + nightSleepNumber;
					nightSleepNumber++;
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
		private void FillStatsRows(int maxSleepOrWakeRow, IXLWorksheet worksheet, Dictionary<DateTime, IList<IDurationItem>> sleepDictionary, int ageInMonth)
		{
			maxSleepOrWakeRow += 2;
			worksheet.Cell(maxSleepOrWakeRow, 1).Value = LocalizedResources.Sum;
			maxSleepOrWakeRow++;
			int column = 2;
			worksheet.Cell(maxSleepOrWakeRow, 1).Value = LocalizedResources.DaySleep;
			foreach (KeyValuePair<DateTime, IList<IDurationItem>> day in sleepDictionary)
			{
				DaySleepStatistic totalDaySleepStatistic = SleepListStatsHelper.GetTotalDaySleepStatistic(day.Value, ageInMonth);
				// A null statistic leaves that day's cell empty.
				if (totalDaySleepStatistic != null)
				{
					IXLCell cell = worksheet.Cell(maxSleepOrWakeRow, column);
					cell.Value = totalDaySleepStatistic.InnerValue.GetHoursAndMinutesNominativeShortString();
					cell.Style.DateFormat.SetFormat("HH:mm");
					cell.Style.Fill.BackgroundColor = XLColor.FromArgb(252, 227, 189);
					cell.Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
					cell.Style.Border.OutsideBorderColor = XLColor.FromArgb(252, 227, 189);
				}
				column++;
			}
			maxSleepOrWakeRow++;
			column = 2;
			worksheet.Cell(maxSleepOrWakeRow, 1).Value = LocalizedResources.NightSleep;
			foreach (KeyValuePair<DateTime, IList<IDurationItem>> day in sleepDictionary)
			{
				NightSleepStatistic totalNightSleepStatistic = SleepListStatsHelper.GetTotalNightSleepStatistic(day.Value, ageInMonth);
				if (totalNightSleepStatistic != null)
				{
					IXLCell cell = worksheet.Cell(maxSleepOrWakeRow, column);
					cell.Value = totalNightSleepStatistic.InnerValue.GetHoursAndMinutesNominativeShortString();
					cell.Style.DateFormat.SetFormat("HH:mm");
					cell.Style.Fill.BackgroundColor = XLColor.FromArgb(192, 202, 229);
					cell.Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
					cell.Style.Border.OutsideBorderColor = XLColor.FromArgb(192, 202, 229);
				}
				column++;
			}
			maxSleepOrWakeRow++;
			column = 2;
			worksheet.Cell(maxSleepOrWakeRow, 1).Value = LocalizedResources.DaySleep + "+" + LocalizedResources.NightSleep;
			foreach (KeyValuePair<DateTime, IList<IDurationItem>> day in sleepDictionary)
			{
				TimeSpanSleepWithNormStatisticBase totalSleepStatistic = SleepListStatsHelper.GetTotalSleepStatistic(day.Value, ageInMonth);
				if (totalSleepStatistic != null)
				{
					IXLCell cell = worksheet.Cell(maxSleepOrWakeRow, column);
					cell.Value = totalSleepStatistic.InnerValue.GetHoursAndMinutesNominativeShortString();
					cell.Style.DateFormat.SetFormat("HH:mm");
					cell.Style.Fill.BackgroundColor = XLColor.FromArgb(214, 207, 220);
					cell.Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
					cell.Style.Border.OutsideBorderColor = XLColor.FromArgb(214, 207, 220);
				}
				column++;
			}
			maxSleepOrWakeRow++;
			column = 2;
			worksheet.Cell(maxSleepOrWakeRow, 1).Value = LocalizedResources.Wake;
			foreach (KeyValuePair<DateTime, IList<IDurationItem>> day in sleepDictionary)
			{
				TotalWakeStatistic totalWakeStatistic = SleepListStatsHelper.GetTotalWakeStatistic(day.Value, ageInMonth);
				if (totalWakeStatistic != null)
				{
					IXLCell cell = worksheet.Cell(maxSleepOrWakeRow, column);
					cell.Value = totalWakeStatistic.InnerValue.GetHoursAndMinutesNominativeShortString();
					cell.Style.DateFormat.SetFormat("HH:mm");
					cell.Style.Fill.BackgroundColor = XLColor.FromArgb(243, 206, 205);
					cell.Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
					cell.Style.Border.OutsideBorderColor = XLColor.FromArgb(243, 206, 205);
				}
				column++;
			}
			maxSleepOrWakeRow++;
			column = 2;
			worksheet.Cell(maxSleepOrWakeRow, 1).Value = LocalizedResources.Total;
			foreach (KeyValuePair<DateTime, IList<IDurationItem>> day in sleepDictionary)
			{
				TotalSleepAndWakeStatistic totalSleepAndWakeStatistic = SleepListStatsHelper.GetTotalSleepAndWakeStatistic(day.Value);
				if (totalSleepAndWakeStatistic != null)
				{
					IXLCell cell = worksheet.Cell(maxSleepOrWakeRow, column);
					cell.Value = totalSleepAndWakeStatistic.InnerValue.GetHoursAndMinutesNominativeShortString();
					cell.Style.DateFormat.SetFormat("HH:mm");
					cell.Style.Fill.BackgroundColor = XLColor.FromArgb(190, 232, 223);
					cell.Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
					cell.Style.Border.OutsideBorderColor = XLColor.FromArgb(190, 232, 223);
				}
				column++;
			}
			// A blank row separates the duration totals from the count rows.
			maxSleepOrWakeRow += 2;
			column = 2;
			worksheet.Cell(maxSleepOrWakeRow, 1).Value = LocalizedResources.Night_Awakening;
			foreach (KeyValuePair<DateTime, IList<IDurationItem>> day in sleepDictionary)
			{
				int nightSleepCount = 0;
				NightSleepCountStatistic nightSleepCountStatistic = SleepListStatsHelper.GetNightSleepCountStatistic(day.Value);
				if (nightSleepCountStatistic != null && nightSleepCountStatistic.InnerValue > 0)
				{
					nightSleepCount = nightSleepCountStatistic.InnerValue;
				}
				int nightEvents = 0;
				// Event type 0 is counted per present night sleep and added to the night sleep
				// count.
				foreach (ISleep nightSleep in day.Value.OfType<ISleep>().Where((ISleep x) => x.IsNight && x.TimeState == SleepState.Present))
				{
					nightEvents += _eventsFacade.GetEventCountByType(nightSleep.Id, 0);
				}
				// One is subtracted, so n night segments count as n − 1 wakings between them. For
				// example, 3 segments and 1 event give 3. A result of 0 or less leaves the cell
				// blank.
				int nightWakings = nightEvents + nightSleepCount - 1;
				if (nightWakings > 0)
				{
					worksheet.Cell(maxSleepOrWakeRow, column).Value = nightWakings.ToString();
				}
				column++;
			}
			maxSleepOrWakeRow++;
			column = 2;
			worksheet.Cell(maxSleepOrWakeRow, 1).Value = LocalizedResources.Feeding_Night;
			foreach (KeyValuePair<DateTime, IList<IDurationItem>> day in sleepDictionary)
			{
				int nightFeedings = 0;
				foreach (ISleep nightSleep in day.Value.OfType<ISleep>().Where((ISleep x) => x.IsNight && x.TimeState == SleepState.Present))
				{
					// Event type 1 is counted per present night sleep as night feedings.
					nightFeedings += _eventsFacade.GetEventCountByType(nightSleep.Id, 1);
				}
				if (nightFeedings > 0)
				{
					worksheet.Cell(maxSleepOrWakeRow, column).Value = nightFeedings.ToString();
				}
				column++;
			}
		}

		public sealed class ExcelReportCriteria
		{
			public DateTime StartDate { get; set; }

			public DateTime EndDate { get; set; }
		}
	}
}
