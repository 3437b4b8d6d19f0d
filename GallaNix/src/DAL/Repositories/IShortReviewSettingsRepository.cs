using GallaNix.DAL.Models.Stats;
using System.Collections.Generic;

namespace GallaNix.DAL.Repositories
{
    /// <summary>
    /// Each row's Type holds a ShortReviewSettingsTypeEnum value.
    /// </summary>
    public interface IShortReviewSettingsRepository
    {
        void AddOrUpdate(IEnumerable<ShortReviewSettingsDb> items);

        void Clear();

        void CreateDefaultSettings();

        ShortReviewSettingsDb[] GetAll();
    }
}
