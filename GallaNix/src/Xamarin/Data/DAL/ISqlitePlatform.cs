using SQLite;

namespace Xamarin.Data.DAL
{
    /// <summary>
    /// The platform's access to the app's database file.
    /// </summary>
    public interface ISqlitePlatform
    {
        SQLiteConnection GetConnection();
    }
}
