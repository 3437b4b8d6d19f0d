using System;

namespace GallaNix.DAL.Repositories.Criterias;


/// <summary> Sleep search object </summary>
public sealed record SleepSearchCriteria
{
    /// <summary> Default value for constructor </summary>
    public SleepSearchCriteria()
        => WithFuture = true;

    /// <summary> Date </summary>
    public DateTime Date { get; set; }
    /// <summary> Child identifier </summary>
    public int ChildId { get; set; }
    /// <summary> Include future entities </summary>
    public bool WithFuture { get; set; }
}
