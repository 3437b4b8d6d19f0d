using System.Threading.Tasks;
using GallaNix.Areas.Backup.Models;

namespace GallaNix.Infrastructure.Services
{
    public interface IBackupService
    {
        BackupModel Save();

        Task<bool> LoadFromJsonAsync(string json);

        bool Load(BackupModel backup);
    }
}
