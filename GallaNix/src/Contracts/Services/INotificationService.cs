using System;
using System.Threading.Tasks;

namespace GallaNix.Contracts.Services
{
    public interface INotificationService
    {
        Task RequestPermission();

        /// <summary>
        /// Implementations may ignore the icon name; the default empty string means no icon was
        /// requested.
        /// </summary>
        void Schedule(int id, string title, string message, DateTime notifyTime, string iconResourceName = "");

        void Cancel(string id);
    }
}
