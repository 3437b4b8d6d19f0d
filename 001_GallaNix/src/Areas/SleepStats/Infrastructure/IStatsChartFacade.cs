using GallaNix.Areas.SleepStats.Models.Diagram;
using GallaNix.Areas.SleepStats.Models.Dto;
using GallaNix.Infrastructure.Services;
using Syncfusion.SfChart.XForms;
using Xamarin.Core.Common.Extensions;

namespace GallaNix.Areas.SleepStats.Infrastructure
{
    public interface IStatsChartFacade
    {

    }
}
