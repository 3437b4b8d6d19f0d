namespace GallaNix.Areas.SleepStats.Models.Stats.Base
{
    /// <summary>
    /// Norm badge of a statistic value.
    /// </summary>
    public enum IndicatorColorType
    {
        NoIndicator = 0,
        Norm = 1,
        LessNorm = 2,
        GreatNorm = 3
    }
}
