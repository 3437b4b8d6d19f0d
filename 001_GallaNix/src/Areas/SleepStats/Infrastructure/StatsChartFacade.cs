using GallaNix.Areas.SleepStats.Models.Diagram;
using GallaNix.Areas.SleepStats.Models.Dto;
using GallaNix.Infrastructure.Services;
using Syncfusion.SfChart.XForms;
using Xamarin.Core.Common.Extensions;

namespace GallaNix.Areas.SleepStats.Infrastructure
{
    /// <summary>
    /// Implements IStatsChartFacade with only a parameterless constructor, holding no state or
    /// dependencies.
    /// </summary>
    public sealed class StatsChartFacade : IStatsChartFacade
    {
        public StatsChartFacade()
        {
        }
    }
}
