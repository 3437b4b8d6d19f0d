using System;
using System.Linq;
using System.Reflection;
using GallaNix.DAL.Models.Children;
using GallaNix.DAL.Repositories;
using Xamarin.Core.Infrastructure.Container;
using Xamarin.Forms;
using Xunit;

namespace GallaNix.Tests
{
    public class NavigationTests
    {
        [Fact]
        public void EveryTabAndEveryRegisteredRouteOpensItsPageWithItsViewModel()
        {
            AppHost.Start();
            FastContainer.Resolve<IChildRepository>().AddOrUpdate(new ChildItemDb { Name = "Anna", Birthday = DateTime.Today.AddMonths(-5), IsSelected = true });
            // The child is added and the app restarted so that the tabs open with a selected
            // child.
            AppHost.Restart();

            foreach (var tab in new[] { "//list", "//table", "//profiles" })
            {
                AppHost.Wait(Shell.Current.GoToAsync(tab));
                Assert.NotNull(AppHost.CurrentPage.BindingContext);
            }

            // Each registered route's page is created as Shell creates it: its XAML loads, its
            // resources resolve and it gets its view model.
            var routes = typeof(Routes).GetProperties(BindingFlags.Public | BindingFlags.Static).Select(x => (string)x.GetValue(null)).ToArray();
            // A route whose content is not a Page is dropped here.
            var pages = routes.Select(Routing.GetOrCreateContent).OfType<Page>().ToArray();
            // 20 is the number of routes that produce a Page, so adding a route or breaking one
            // changes this count.
            Assert.Equal(20, pages.Length);
            // The page type name becomes the failure message, so a failure names the page with no
            // view model.
            Assert.All(pages, page => Assert.True(page.BindingContext != null, page.GetType().Name));
        }
    }
}
