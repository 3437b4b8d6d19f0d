using System;
using System.Threading.Tasks;
using System.Windows.Input;
using GallaNix.Areas.SleepList.Infrastructure.Services;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Infrastructure.Services;
using GallaNix.Infrastructure.Settings;
using GallaNix.Resources;
using NodaTime;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Core.Infrastructure.Container;
using Xamarin.Core.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace GallaNix.Areas.Dialogs
{
	/// <summary>
	/// Export dialog state: a start/end date span limited to MinimumDate..today, plus the
	/// start-time option, both persisted through ExcelReportSettings.
	/// </summary>
	public sealed class ExcelReportDialogViewModel : NotifyObject
	{
		private readonly IExcelReportService _excelReportService;
		private readonly ISleepListFacade _sleepListFacade;
		private DateTime _startDate;
		private DateTime _endDate;

		public ExcelReportDialogViewModel()
		{
			_excelReportService = FastContainer.Resolve<IExcelReportService>();
			_sleepListFacade = FastContainer.Resolve<ISleepListFacade>();
			
			MinimumDate = _sleepListFacade.GetFirstSleepStartDate().Date;

			// Reopens with the last exported span ending today, e.g. a stored 14 days gives today
			// minus 14 days.
			DateTime defaultDate = DateTime.Today.AddDays(ExcelReportSettings.ExcelReportLastPeriodInDays * -1);
			// Clamp so the default start never falls before the first recorded sleep.
			if (defaultDate < MinimumDate)
			{
				defaultDate = MinimumDate;
			}

			StartDate = defaultDate;
			EndDate = DateTime.Today;
		}
		
		public ICommand GenerateReportCommand => new AsyncCommand(OnGenerateReport);

		private async Task OnGenerateReport()
		{
			// Popups are closed before the report is generated and the share sheet opens.
			await PopupHelper.ClosePopupsAsync();

			// Stores the span length in whole days so the next dialog can start from it; 1st to
			// 15th stores 14.
			ExcelReportSettings.ExcelReportLastPeriodInDays = NodaTimeHelper.GetPeriod(StartDate, EndDate, PeriodUnits.Days).Days;

			var criteria = new ExcelReportService.ExcelReportCriteria
			{
				StartDate = StartDate,
				EndDate = EndDate
			};

			// File generation runs on a worker thread to keep the UI responsive; the resulting
			// path is passed to the share sheet.
			await Share.RequestAsync(new ShareFileRequest(new ShareFile(await Task.Run(() => _excelReportService.GenerateExcelFile(criteria)))));
		}
		
		public DateTime StartDate
		{
			get => _startDate;
			set
			{
				SetProperty(ref _startDate, value);
				// StartDateString is computed, so its change has to be raised by hand.
				OnPropertyChanged(nameof(StartDateString));
			}
		}

		public FormattedString StartDateString => GetSingleRowFormattedDate(StartDate);

		public DateTime EndDate
		{
			get => _endDate;
			set
			{
				SetProperty(ref _endDate, value);
				OnPropertyChanged(nameof(EndDateString));
			}
		}

		public FormattedString EndDateString => GetSingleRowFormattedDate(EndDate);

		public DateTime MinimumDate { get; }
		
		public DateTime MaximumDate => DateTime.Today;

		public bool WithStartTime
		{
			// Reads and writes go straight to settings, so the choice persists across dialogs.
			get => ExcelReportSettings.ExcelReportWithStartTime;
			set
			{
				ExcelReportSettings.ExcelReportWithStartTime = value;
				OnPropertyChanged(nameof(WithStartTime));
			}
		}

		private static FormattedString GetSingleRowFormattedDate(DateTime date)
		{
			var formattedDate = new FormattedString();
			var formattedDateSpanText = new Span
			{
				Text = date.ToString("dd.MM.yyyy"),
				FontAttributes = FontAttributes.Bold
			};
			formattedDateSpanText.SetAppThemeColor(Span.TextColorProperty, Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark);
			formattedDate.Spans.Add(formattedDateSpanText);

			return formattedDate;
		}
	}
}
