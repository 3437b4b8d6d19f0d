using GallaNix.DAL.Models.Children;

namespace GallaNix.Infrastructure.Services
{
    public interface IChildrenFacade
    {
        ChildItemDb[]? GetAll();

        bool HasChildren();

        ChildItemDb? FindFirstChild();

        void SelectChild(ChildItemDb? itemDb);

        void AddOrUpdate(ChildItemDb item);

        void Remove(int childId);
    }
}
