using GallaNix.Areas.SleepStats.Models.Diagram;
using GallaNix.Infrastructure;
using System;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace GallaNix.Areas.SleepStats.Controls.Diagram
{
    /// <summary>
    /// One piece of a week diagram row; keeps a link to the SleepDayDiagramSegment it was built
    /// from.
    /// </summary>
    public sealed class WeekDiagramHourSegment
    {
        public TimeSpan Start { get; set; }

        public TimeSpan End { get; set; }

        /// <summary>
        /// Nullable, so a segment may carry no offset.
        /// </summary>
        public int? Offset { get; set; }

        public DiagramSegmentType Type { get; set; }

        public SleepDayDiagramSegment DiagramSegment { get; set; }
    }
}
