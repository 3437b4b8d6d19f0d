using System;

namespace GallaNix.Areas.SleepStats.Models.Diagram
{
    /// <summary>
    /// A sleep bar on the day diagram; Id links it back to the sleep record.
    /// </summary>
    public sealed class SleepDayDiagramSleep : SleepDayDiagramSegment
    {
        public SleepDayDiagramSleep(int id, DateTime startDate, DateTime endDate, bool isNight) : base(startDate, endDate)
        {
            Id = id;
            IsNight = isNight;
        }

        public int Id { get; }
        public bool IsNight { get; }
        public TimeSpan[] Events { get; set; }

        public override bool Equals(object obj)
        {
            bool isEquals = false;

            if (obj is SleepDayDiagramSleep sleepDayDiagramSleep)
            {
                // Events is left out of equality, so two sleeps that differ only in events are
                // equal.
                isEquals = Id == sleepDayDiagramSleep.Id &&
                           StartDate == sleepDayDiagramSleep.StartDate &&
                           EndDate == sleepDayDiagramSleep.EndDate &&
                           IsNight == sleepDayDiagramSleep.IsNight;
            }

            return isEquals;
        }

        public override int GetHashCode()
        {
            // Id is left out of the hash, which is allowed since equal objects still share
            // StartDate, EndDate and IsNight.
            return (StartDate, EndDate, IsNight).GetHashCode();
        }
    }
}
