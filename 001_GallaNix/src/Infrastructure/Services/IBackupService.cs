using Application = Xamarin.Forms.Application;
using GallaNix.Areas.Additional.Views;
using GallaNix.Areas.Backup.Models;
using GallaNix.Areas.SleepList.Views;
using GallaNix.Areas.SleepStats.Views;
using GallaNix.DAL.Models.Children;
using GallaNix.DAL.Models.Events;
using GallaNix.DAL.Models.Norms;
using GallaNix.DAL.Models.Sleeps;
using GallaNix.DAL.Models.Stats;
using GallaNix.DAL.Repositories;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Infrastructure.Settings;
using GallaNix.Models.Enums;
using GallaNix.Resources;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System;
using Xamarin.Core.Infrastructure.Container;
using Xamarin.Core.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;
using XamarinForms.Core.Infrastructure.Navigation;

namespace GallaNix.Infrastructure.Services
{
    public interface IBackupService
    {
        BackupModel Save();

        Task<bool> LoadFromJsonAsync(string json);

        bool Load(BackupModel backup);
    }
}
