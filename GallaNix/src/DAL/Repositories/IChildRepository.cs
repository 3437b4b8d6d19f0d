using GallaNix.DAL.Models.Children;

namespace GallaNix.DAL.Repositories
{
    public interface IChildRepository
    {
        void AddOrUpdate(ChildItemDb child);

        void RemoveChild(ChildItemDb item);

        ChildItemDb GetById(int id);

        ChildItemDb[] GetAll();

        void RewriteAll(ChildItemDb[] children);

        void Clean();

        ChildItemDb FindFirst();

        bool HasAny();

        /// <summary>
        /// Together with HasAny, this lets callers tell zero, one and several children apart.
        /// </summary>
        bool HasMany();

        ChildItemDb FindSelected();

        void SetSelected(ChildItemDb item);

        /// <summary>
        /// Removal exists both by entity (RemoveChild) and by id (this one).
        /// </summary>
        void Remove(int childId);
    }
}
