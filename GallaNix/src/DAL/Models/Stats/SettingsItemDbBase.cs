using Xamarin.Data.Models;

namespace GallaNix.DAL.Models.Stats;

/// <summary>
/// Shared fields for the per-type statistics settings rows.
/// </summary>
public abstract class SettingsItemDbBase : DbEntity
{
    public int Type { get; set; }
    public int Order { get; set; }
    public bool IsEnabled { get; set; }
}
