using GallaNix.DAL.Models.Stats;
using System.Collections.Generic;

namespace GallaNix.DAL.Repositories
{
    /// <summary>
    /// Each row's Type holds a SleepListSettingsTypeEnum value, numbered differently from the week
    /// review one.
    /// </summary>
    public interface ISleepListSettingsRepository
    {
        SleepListSettingsDb[] GetAll();

        void AddOrUpdate(IEnumerable<SleepListSettingsDb> items);

        void Clear();

        void CreateDefaultSettings();
    }
}
