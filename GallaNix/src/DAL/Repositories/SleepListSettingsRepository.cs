using System.Collections.Generic;
using System.Linq;
using GallaNix.DAL.Base;
using GallaNix.DAL.Models.Stats;
using GallaNix.Infrastructure.Helpers;

namespace GallaNix.DAL.Repositories
{
    /// <summary>
    /// Stores sleep list settings; saving replaces rows by primary key.
    /// </summary>
    public sealed class SleepListSettingsRepository : BaseRepository, ISleepListSettingsRepository
    {
        public SleepListSettingsDb[] GetAll()
        {
            return Db.Connection.Table<SleepListSettingsDb>().ToArray();
        }

        public void AddOrUpdate(IEnumerable<SleepListSettingsDb> items)
        {
            if(items == null)
            {
                return;
            }

            foreach (var item in items)
            {
                // InsertOrReplace overwrites a row with the same key instead of failing on a
                // duplicate.
                Db.Connection.InsertOrReplace(item, typeof(SleepListSettingsDb));
            }
        }

        public void Clear()
        {
            Db.Connection.DeleteAll<SleepListSettingsDb>();
        }

        /// <summary>
        /// Uses the same default seeding as the version 21 migration.
        /// </summary>
        public void CreateDefaultSettings()
        {
            DbContextHelper.CreateDefaultSleepListSettings(Db.Connection);
        }

        public SleepListSettingsRepository(DbContext db) : base(db)
        {
        }
    }
}
