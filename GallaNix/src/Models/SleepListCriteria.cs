/*
 * Mutable record holding a date, a child id and a flag that defaults to true.
 */
using System;

namespace GallaNix.Models
{
    public sealed record SleepListCriteria
    {
        public DateTime Date { get; set; }
        public int ChildId { get; set; }

        public bool WithFuture { get; set; } = true;
    }
}
