using GallaNix.Infrastructure.Settings;
using System.Threading.Tasks;
using System;
using Xamarin.Forms;
using XamarinForms.Core.Helpers;
using XamarinForms.Core.PlatformServices;

namespace GallaNix.Infrastructure.Services
{
    public interface IRewardedAdvFacade
    {
        Task<bool> ShowRewardedAdvAsync();

        void SaveRewardedState();
    }
}
