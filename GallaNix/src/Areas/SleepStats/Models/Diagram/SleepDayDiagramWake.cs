using System;

namespace GallaNix.Areas.SleepStats.Models.Diagram
{
    /// <summary>
    /// A wake gap on the day diagram; two wakes are equal when their start and end match.
    /// </summary>
    public sealed class SleepDayDiagramWake : SleepDayDiagramSegment
    {
        public SleepDayDiagramWake(DateTime startDate, DateTime endDate) : base(startDate, endDate)
        {
        }

        public override bool Equals(object obj)
        {
            bool isEquals = false;

            if (obj is SleepDayDiagramWake sleepDayDiagramWake)
            {
                isEquals = StartDate == sleepDayDiagramWake.StartDate &&
                           EndDate == sleepDayDiagramWake.EndDate;
            }

            return isEquals;
        }

        public override int GetHashCode()
        {
            return (StartDate, EndDate).GetHashCode();
        }
    }
}
