using SQLite;

namespace GallaNix.DAL.Models.Stats;

[Table("SleepListSettings")]
public sealed class SleepListSettingsDb : SettingsItemDbBase
{
    public SleepListSettingsDb()
    {
        // Type 0 stands for the sleep type. New rows start enabled.
        Type = 0; //sleep type
        IsEnabled = true;
    }
}
