using System.Linq;
using GallaNix.Areas.Onboarding.Views;
using GallaNix.Areas.SleepList.ViewModels;
using GallaNix.Areas.SleepList.Views;
using GallaNix.DAL.Models.Children;
using GallaNix.DAL.Repositories;
using Xamarin.Core.Infrastructure.Container;
using Xunit;

namespace GallaNix.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstStartOpensOnboardingAndAStartWithAChildOpensItsSleeps()
        {
            AppHost.Start();
            Assert.IsType<OnboardingPage>(AppHost.CurrentPage);

            FastContainer.Resolve<IChildRepository>().AddOrUpdate(new ChildItemDb { Name = "Anna", IsSelected = true });
            // The start page is chosen when the app starts, so a restart is needed to pick up the
            // child added above.
            AppHost.Restart();

            // The added child is marked selected, so its sleep list opens.
            Assert.IsType<SleepListPage>(AppHost.CurrentPage);
            Assert.Equal("Anna", ((SleepListViewModel)AppHost.CurrentPage.BindingContext).SelectedChildName);
        }
    }
}
