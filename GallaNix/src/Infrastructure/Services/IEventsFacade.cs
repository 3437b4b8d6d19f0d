
namespace GallaNix.Infrastructure.Services
{
    public interface IEventsFacade
    {
        int GetEventCountByType(int sleepId, int eventType);
    }
}
