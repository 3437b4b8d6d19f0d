using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GallaNix.DAL.Models.Sleeps;
using GallaNix.DAL.Repositories;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Resources;
using Xamarin.Forms;

namespace GallaNix.Infrastructure.Services
{
    public sealed class TagsFacade : ITagsFacade
    {
        private readonly ISleepRepository _sleepRepository;
        private readonly ISleepTagRepository _tagRepository;
        private readonly ISleepRelationsRepository _sleepRelationsRepository;
        private readonly ICacheService _cacheService;

        #region GetAllTags

        public SleepTagDb[] GetAll()
        {
            return _tagRepository.GetAll();
        }

        #endregion

        #region AddTag

        public void AddOrUpdate(SleepTagDb tag)
        {
            _tagRepository.AddOrUpdate(tag);
        }

        public void AddOrUpdate(IEnumerable<SleepTagDb>? tags)
        {
            if (tags == null)
            {
                return;
            }

            _tagRepository.AddOrUpdate(tags);
        }

        #endregion

        #region RemoveTag

        public async Task<bool> RemoveTagAsync(int tagId, string header)
        {
            bool isRemoved = false;

            bool remove;
            // Confirmation is asked only when the tag is still attached to a sleep; an unused tag
            // is removed silently.
            if (_sleepRepository.HasSleepForTag(tagId))
            {
                // Any choice other than the remove button, including dismissing the sheet, keeps
                // the tag.
                remove = await Application.Current.MainPage.DisplayActionSheet(
                    string.Format(
                        LocalizedResources
                            .RemoveTagError, header),
                    LocalizedResources.Cancel,
                    LocalizedResources.Common_Remove) == LocalizedResources.Common_Remove;
            }
            else
            {
                remove = true;
            }

            if (remove)
            {
                // Relations are removed before the tag so no relation is left pointing at a
                // deleted tag.
                _sleepRelationsRepository.RemoveForTag(tagId);
                _tagRepository.Remove(tagId);
                isRemoved = true;
            }

            return isRemoved;
        }

        #endregion

        #region ChangeTagOrder

        public Task ChangeTagOrderAsync(int tagId, int currentOrder, int newOrder)
        {
            // The repository takes the new order before the current one, the reverse of this
            // method's parameters.
            return Task.Run(() => { _tagRepository.ChangeOrder(tagId, newOrder, currentOrder); });
        }

        public int GetMinPriority()
        {
            return _tagRepository.GetMinPriority();
        }

        #endregion

        #region GetTagById

        public SleepTagDb GetById(int tagId)
        {
            return _tagRepository.GetById(tagId);
        }

        #endregion

        #region HasEqualsByHeader

        /// <summary>
        /// Header clashes ignore case and exclude the tag being edited, so renaming a tag to its
        /// own header in another case is allowed.
        /// </summary>
        public bool HasEqualsByHeader(int originalTagId, string header)
        {
            return _tagRepository.GetAll().Any(x =>
                x.Id != originalTagId &&
                string.Equals(header, x.Header, System.StringComparison.OrdinalIgnoreCase));
        }

        #endregion

        #region GetRelationsForSleep

        public SleepToSleepTagRelationDb[] GetRelationsForSleep(int sleepId)
        {
            return _sleepRelationsRepository.GetRelationsForSleep(sleepId);
        }

        #endregion

        #region RemoveTagRelation

        public void RemoveTagRelationById(int tagRelationId)
        {
            _sleepRelationsRepository.Remove(tagRelationId);
        }

        public void AddTagRelation(SleepToSleepTagRelationDb tagRelation)
        {
            _sleepRelationsRepository.Add(tagRelation);
        }

        #endregion

        public TagsFacade(ISleepRepository sleepRepository, ISleepTagRepository tagRepository,
            ISleepRelationsRepository sleepRelationsRepository, ICacheService cacheService)
        {
            _sleepRepository = sleepRepository;
            _tagRepository = tagRepository;
            _sleepRelationsRepository = sleepRelationsRepository;
            _cacheService = cacheService;
        }
    }
}
