using GallaNix.DAL.Models.Children;
using GallaNix.DAL.Models.Norms;

namespace GallaNix.Infrastructure.Services
{
    public interface ICacheService
    {
        ChildItemDb? SelectedChild { get; set; }

        SleepNormDb[] Norms { get; set; }

        SleepNormDb NormForCurrentAge { get; set; }
    }
}
