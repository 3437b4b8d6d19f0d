using GallaNix.DAL.Models.Sleeps;

namespace GallaNix.DAL.Repositories
{
    /// <summary>
    /// Links sleeps to tags; relations can be removed by relation id, by tag id or by sleep id.
    /// </summary>
    public interface ISleepRelationsRepository
    {
        SleepToSleepTagRelationDb[] GetRelationsForSleep(int sleepId);

        void Add(SleepToSleepTagRelationDb item);

        void Remove(int relationId);

        void RemoveForTag(int tagId);

        void RemoveForSleep(int sleepId);

        SleepToSleepTagRelationDb[] GetAll();

        void RewriteAll(SleepToSleepTagRelationDb[] relations);

        void Clear();
    }
}
