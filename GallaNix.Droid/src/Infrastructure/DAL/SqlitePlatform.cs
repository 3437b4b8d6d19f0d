using System.IO;
using GallaNix.Droid.Infrastructure.DAL;
using SQLite;
using Xamarin.Data.DAL;
using Xamarin.Forms;
using Application = Android.App.Application;

[assembly: Dependency(typeof(SqlitePlatform))]

namespace GallaNix.Droid.Infrastructure.DAL
{
    /// <summary>
    /// Keeps the app's database in the app's files folder.
    /// </summary>
    public sealed class SqlitePlatform : ISqlitePlatform
    {
        private const string DatabaseFileName = "gallanix.db3";

        public SQLiteConnection GetConnection()
        {
            // Each call opens a new connection on the same file in the app's private files folder;
            // disposing it is left to the caller.
            var path = Path.Combine(Application.Context.FilesDir.AbsolutePath, DatabaseFileName);
            return new SQLiteConnection(path);
        }
    }
}
