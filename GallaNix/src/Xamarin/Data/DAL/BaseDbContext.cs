using System;
using SQLite;

namespace Xamarin.Data.DAL
{
    /// <summary>
    /// Opens the platform's connection, creates the tables and, on a database older than
    /// DbVersion (0 for a new one), runs MigrateData and stores the new version.
    /// </summary>
    public abstract class BaseDbContext
    {
        protected BaseDbContext(ISqlitePlatform platform)
        {
            Connection = platform.GetConnection();
            var storedVersion = GetDbVersion(Connection);
            CreateTables(Connection);
            if (storedVersion < DbVersion)
            {
                MigrateData(Connection, storedVersion, DbVersion);
                SetDbVersion(Connection, DbVersion);
            }
        }

        public event EventHandler DataChanged;

        public SQLiteConnection Connection { get; }

        protected abstract int DbVersion { get; }

        public static int GetDbVersion(SQLiteConnection db)
        {
            return db.ExecuteScalar<int>("PRAGMA user_version");
        }

        public static void SetDbVersion(SQLiteConnection db, int version)
        {
            // PRAGMA takes no parameters; the value is an int, not text.
            db.Execute($"PRAGMA user_version = {version:D}");
        }

        public void OnDataChanged()
        {
            DataChanged?.Invoke(this, EventArgs.Empty);
        }

        protected abstract void CreateTables(SQLiteConnection db);

        protected abstract void MigrateData(SQLiteConnection db, int oldVersion, int newVersion);
    }
}
