
namespace GallaNix.Areas.SleepStats.Infrastructure
{
    /// <summary>
    /// Declares no members, so an implementation has nothing to provide beyond naming this type.
    /// </summary>
    public interface IStatsChartFacade
    {

    }
}
