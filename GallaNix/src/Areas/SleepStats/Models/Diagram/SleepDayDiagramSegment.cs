using System;

namespace GallaNix.Areas.SleepStats.Models.Diagram
{
    /// <summary>
    /// A time span on the day diagram; subclasses mark it as sleep or wake.
    /// </summary>
    public abstract class SleepDayDiagramSegment
    {
        protected SleepDayDiagramSegment(DateTime startDate, DateTime endDate)
        {
            StartDate = startDate;
            EndDate = endDate;
        }

        public DateTime StartDate { get; }
        public DateTime EndDate { get; }
    }
}
