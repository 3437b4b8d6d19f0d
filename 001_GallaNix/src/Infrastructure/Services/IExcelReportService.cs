using ClosedXML.Excel;
using GallaNix.Areas.SleepList.Models;
using GallaNix.Areas.SleepStats.Models.Stats.Base;
using GallaNix.Areas.SleepStats.Models.Stats;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Infrastructure.Settings;
using GallaNix.Models.Enums;
using GallaNix.Models;
using GallaNix.Resources;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System;
using Xamarin.Essentials;

namespace GallaNix.Infrastructure.Services
{
    public interface IExcelReportService
    {
        string GenerateExcelFile(ExcelReportService.ExcelReportCriteria criteria);
    }
}
