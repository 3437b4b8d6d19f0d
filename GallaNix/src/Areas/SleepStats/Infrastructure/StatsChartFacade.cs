/*
 * Implements IStatsChartFacade with only an empty parameterless constructor and no other members.
 */
using GallaNix.Areas.SleepStats.Models.Diagram;
using GallaNix.Infrastructure.Services;
using Syncfusion.SfChart.XForms;

namespace GallaNix.Areas.SleepStats.Infrastructure
{
    public sealed class StatsChartFacade : IStatsChartFacade
    {
        public StatsChartFacade()
        {
        }
    }
}
