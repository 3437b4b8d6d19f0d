using System.Threading.Tasks;
using System;

namespace GallaNix.Infrastructure.Services
{
    public interface INotificationsFacade
    {
        Task<bool> CreateAsync(TimeSpan interval, bool forSleep = true);

        Task<bool> CreateAsync(DateTime date, bool forSleep = true);

        void Cancel(string notificationId);

        void CancelAll();
    }
}
