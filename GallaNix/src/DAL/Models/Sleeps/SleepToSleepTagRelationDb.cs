using SQLite;
using Xamarin.Data.Models;

namespace GallaNix.DAL.Models.Sleeps;

/// <summary>
/// Each row links one sleep to one tag, so a sleep may have many tags.
/// </summary>
[Table("SleepItemToSleepTagRelations")]
public sealed class SleepToSleepTagRelationDb : DbEntity
{
    public SleepToSleepTagRelationDb()
    {
    }

    public int SleepId { get; set; }

    public int TagId { get; set; }
}
