using GallaNix.DAL.Models.Children;
using GallaNix.DAL.Repositories;

namespace GallaNix.Infrastructure.Services
{
    public sealed class ChildrenFacade : IChildrenFacade
    {
        private readonly ICacheService _cacheService;
        private readonly IChildRepository _childRepository;

        public ChildItemDb[]? GetAll()
        {
            return _childRepository.GetAll();
        }

        public bool HasChildren()
        {
            return _childRepository.HasAny();
        }

        public ChildItemDb? FindFirstChild()
        {
            return _childRepository.FindFirst();
        }

        /// <summary>
        /// A null item is ignored, so the stored and cached selections stay as they were.
        /// </summary>
        public void SelectChild(ChildItemDb? itemDb)
        {
            if (itemDb == null)
                return;

            // The repository is written before the cache, so if SetSelected throws, SelectedChild
            // keeps the previous child.
            _childRepository.SetSelected(itemDb);
            _cacheService.SelectedChild = itemDb;
        }

        public void AddOrUpdate(ChildItemDb item)
        {
            _childRepository.AddOrUpdate(item);
        }

        public void Remove(int childId)
        {
            _childRepository.Remove(childId);
        }

        public ChildrenFacade(ICacheService cacheService, IChildRepository childRepository)
        {
            _cacheService = cacheService;
            _childRepository = childRepository;
        }
    }
}
