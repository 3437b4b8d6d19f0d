using System;
using System.Windows.Input;
using GallaNix.Models.Enums;
using static GallaNix.Infrastructure.Controls.EventBlockControl;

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

        ICommand TapCommand { get; set; }
    }

    public interface ISleep : IDurationItem
    {
        /// <summary>
        /// Only sleeps carry events.
        /// </summary>
        PresentationEventModel[] Events { get; set; }
    }

    /// <summary>
    /// Adds no members, so wakes can be told from sleeps by type.
    /// </summary>
    public interface IWake : IDurationItem
    {
    }
}
