using GallaNix.DAL.Repositories;

namespace GallaNix.Infrastructure.Services
{
    public sealed class EventsFacade : IEventsFacade
    {
        private readonly IEventsRepository _eventsRepository;

        /// <summary>
        /// Both values go straight to the repository; no range or existence check happens here.
        /// </summary>
        public int GetEventCountByType(int sleepId, int eventType)
        {
            return _eventsRepository.GetEventsCountByType(sleepId, eventType);
        }

        public EventsFacade(IEventsRepository eventsRepository)
        {
            _eventsRepository = eventsRepository;
        }
    }
}
