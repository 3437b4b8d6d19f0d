#nullable enable
using GallaNix.DAL.Models.Sleeps;
using System.Collections.Generic;

namespace GallaNix.DAL.Repositories
{
    /// <summary>
    /// Nullable context: GetById may return null, and RewriteAll and AddOrUpdate accept a null
    /// collection.
    /// </summary>
    public interface ISleepTagRepository
    {
        SleepTagDb[] GetAll();

        SleepTagDb? GetById(int id);

        void AddOrUpdate(SleepTagDb tagForSave);

        void Remove(int id);

        void RewriteAll(SleepTagDb[]? tags);

        bool AnyByHeader(string header);

        int GetMinPriority();

        /// <summary>
        /// Parameter order is new then old priority, the reverse of
        /// ISleepPlaceRepository.ChangeOrder.
        /// </summary>
        void ChangeOrder(int tagId, int newPriority, int oldPriority);

        void Clear();

        void AddOrUpdate(IEnumerable<SleepTagDb>? tags);
    }
}
