using System;
using GallaNix.Models.Enums;

namespace GallaNix.Areas.SleepList.Models
{
    /// <summary>
    /// A sleep or a wake of the sleep list.
    /// </summary>
    public interface IDurationItem
    {
        int Id { get; }

        DateTime StartTime { get; }

        DateTime? EndTime { get; }

        TimeSpan Duration { get; }

        bool IsNight { get; }

        SleepState TimeState { get; set; }

        DateTime PresentationDate { get; set; }
    }

    public interface ISleep : IDurationItem
    {
    }

    public interface IWake : IDurationItem
    {
    }
}
