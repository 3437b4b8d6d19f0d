using System;
using System.Collections.Generic;

namespace GallaNix.Areas.SleepStats.Models.Diagram
{
    public sealed class SleepDayDiagramSegmentsCollection
    {
        public DateTime Date { get; }
        /// <summary>
        /// Starts empty so callers can add segments without a null check.
        /// </summary>
        public IList<SleepDayDiagramSegment> Segments { get; } = new List<SleepDayDiagramSegment>();

        public SleepDayDiagramSegmentsCollection(DateTime date)
        {
            Date = date;
        }
    }
}
