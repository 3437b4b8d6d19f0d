using GallaNix.DAL.Repositories;

namespace GallaNix.Infrastructure.Services
{
    public interface IEventsFacade
    {
        int GetEventCountByType(int sleepId, int eventType);
    }
}
