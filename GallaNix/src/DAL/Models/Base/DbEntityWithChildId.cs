using Xamarin.Data.Models;

namespace GallaNix.DAL.Models.Base;

/// <summary>
/// Base class for records that belong to one child, selected by ChildId.
/// </summary>
public abstract class DbEntityWithChildId : DbEntity
{
    public int ChildId { get; set; }
}
