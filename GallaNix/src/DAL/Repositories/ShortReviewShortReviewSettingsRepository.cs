using System.Collections.Generic;
using System.Linq;
using GallaNix.DAL.Base;
using GallaNix.DAL.Models.Stats;
using GallaNix.Infrastructure.Helpers;

namespace GallaNix.DAL.Repositories
{
    /// <summary>
    /// Stores short review settings rows; saving uses InsertOrReplace keyed on the primary key.
    /// </summary>
    public sealed class ShortReviewShortReviewSettingsRepository : BaseRepository, IShortReviewSettingsRepository
    {
        public void AddOrUpdate(IEnumerable<ShortReviewSettingsDb> items)
        {
            if(items == null)
            {
                return;
            }

            foreach (var item in items)
            {
                // Replaces any row with the same primary key, so re-saving a row never duplicates
                // it.
                Db.Connection.InsertOrReplace(item, typeof(ShortReviewSettingsDb));
            }
        }

        public void Clear()
        {
            Db.Connection.DeleteAll<ShortReviewSettingsDb>();
        }

        /// <summary>
        /// Seeds defaults through the same helper the version 21 migration uses.
        /// </summary>
        public void CreateDefaultSettings()
        {
            DbContextHelper.CreateDefaultShortReviewSettings(Db.Connection);
        }

        public ShortReviewSettingsDb[] GetAll()
        {
            return Db.Connection.Table<ShortReviewSettingsDb>().ToArray();
        }

        public ShortReviewShortReviewSettingsRepository(DbContext db) : base(db)
        {
        }
    }
}
