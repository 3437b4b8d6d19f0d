namespace GallaNix.Areas.SleepStats.Models.Diagram
{
    /// <summary>
    /// Colour class of a diagram segment.
    /// </summary>
    public enum DiagramSegmentType
    {
        None = 0,
        NightSleep = 1,
        DaySleep = 2,
        Wake = 3
    }
}
