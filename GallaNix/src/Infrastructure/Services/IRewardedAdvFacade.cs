using System.Threading.Tasks;

namespace GallaNix.Infrastructure.Services
{
    public interface IRewardedAdvFacade
    {
        Task<bool> ShowRewardedAdvAsync();

        void SaveRewardedState();
    }
}
