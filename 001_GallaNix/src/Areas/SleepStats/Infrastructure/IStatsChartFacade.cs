using GallaNix.Areas.SleepStats.Models.Diagram;
using GallaNix.Infrastructure.Services;
using Syncfusion.SfChart.XForms;

namespace GallaNix.Areas.SleepStats.Infrastructure
{
    public interface IStatsChartFacade
    {

    }
}
