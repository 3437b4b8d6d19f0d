using GallaNix.DAL.Models.Norms;

namespace GallaNix.DAL.Repositories
{
    public interface ISleepNormRepository
    {
        SleepNormDb[] GetAll();

        /// <summary>
        /// Age is passed in whole months.
        /// </summary>
        SleepNormDb GetEnabledNormByAge(int ageInMonth);

        void RewriteAll(SleepNormDb[] norms);

        void AddOrUpdate(SleepNormDb itemToSave);

        void EnableDisable(int id, bool isEnabled);

        void Delete(int id);

        void Clear();
    }
}
