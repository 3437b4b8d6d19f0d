using GallaNix.DAL.Models.Children;
using GallaNix.DAL.Models.Norms;
using GallaNix.DAL.Repositories;
using GallaNix.Infrastructure.Helpers;

namespace GallaNix.Infrastructure.Services
{
    public interface ICacheService
    {
        ChildItemDb? SelectedChild { get; set; }

        SleepNormDb[] Norms { get; set; }

        SleepNormDb NormForCurrentAge { get; set; }
    }
}
