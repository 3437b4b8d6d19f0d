using System;
using GallaNix.DAL.Models.Base;
using SQLite;

namespace GallaNix.DAL.Models.Events;

/// <summary>
/// Links to a sleep through SleepId, and to a child through the inherited ChildId.
/// </summary>
public sealed class SleepFoodDb : DbEntityWithChildId
{
    /// <summary>
    /// A new record is stamped with the device's local time.
    /// </summary>
    public SleepFoodDb() => StartDate = DateTime.Now;

    public DateTime StartDate { get; set; }

    public string Comment { get; set; }
        
    public int? Type { get; set; }
        
    public int SleepId { get; set; }
}
