using GallaNix.DAL.Models.Sleeps;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GallaNix.Infrastructure.Services
{
    public interface ITagsFacade
    {
        SleepTagDb[] GetAll();

        void AddOrUpdate(SleepTagDb tag);

        void AddOrUpdate(IEnumerable<SleepTagDb>? tags);

        Task<bool> RemoveTagAsync(int tagId, string header);

        Task ChangeTagOrderAsync(int tagId, int currentOrder, int newOrder);

        int GetMinPriority();

        SleepTagDb GetById(int tagId);

        bool HasEqualsByHeader(int originalTagId, string header);

        SleepToSleepTagRelationDb[] GetRelationsForSleep(int sleepId);

        void RemoveTagRelationById(int tagRelationId);

        void AddTagRelation(SleepToSleepTagRelationDb tagRelation);
    }
}
