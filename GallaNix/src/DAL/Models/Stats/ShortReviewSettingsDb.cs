using SQLite;

namespace GallaNix.DAL.Models.Stats;

[Table("ShortReviewSettings")]
public sealed class ShortReviewSettingsDb : SettingsItemDbBase
{
    public ShortReviewSettingsDb()
    {
        // Type 0 stands for the sleep type. New rows start enabled.
        Type = 0; //sleep type
        IsEnabled = true;
    }
}
