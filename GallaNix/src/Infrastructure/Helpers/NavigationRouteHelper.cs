using GallaNix.Areas;
using GallaNix.Areas.Children.Views;
using GallaNix.Areas.Onboarding.Views;
using GallaNix.Infrastructure.Services;
using GallaNix.Infrastructure.Settings;
using Xamarin.Core.Infrastructure.Container;
using Xamarin.Essentials;
using XamarinForms.Core.Infrastructure.Navigation;
using Page = Xamarin.Forms.Page;

namespace GallaNix.Infrastructure.Helpers
{
    public static class NavigationRouteHelper
    {
        /// <summary>
        /// Проверяет состояние модулей и определяет первую страницу вывода
        /// </summary>
        public static Page GetFirstAppPage()
        {
            // Null means no special start page was chosen, and the shell is returned at the end.
            Page appPage = null;

            var isFirstLaunch = false;
            // Onboarding is shown only on the first ever launch, and the saved flag keeps it from
            // showing twice even if this method runs again in that launch.
            if (VersionTracking.IsFirstLaunchEver)
            {
                isFirstLaunch = !AppSettings.IsOnboardingFired;
            }

            // При первом запуске - перенаправляем на обучение
            if (isFirstLaunch)
            {
                appPage = new OnboardingPage();
                // Set when the page is created, not when onboarding finishes, so leaving
                // onboarding early still skips it next time.
                AppSettings.IsOnboardingFired = true;
            }
            // Если не первый запуск и профиль ребенка не выбран
            else if (FastContainer.Resolve<ICacheService>().SelectedChild == null)
            {
                var childrenService = FastContainer.Resolve<IChildrenFacade>();

                // Если дети есть - выбираем первого найденного
                if (childrenService.HasChildren())
                {
                    var lastAddedChild = childrenService.FindFirstChild();
                    // Selects the child without changing the start page, so the app opens in the
                    // shell with that child.
                    childrenService.SelectChild(lastAddedChild);
                }
                // При нулевом количестве детей - переносим на создание профиля ребенка
                else
                {
                    // Tells the editor it was opened at app start rather than from inside the app.
                    NavigationHelper.AddNavigationParameterByPageType(typeof(ChildEditorPage), "FromAppStart");
                    appPage = new ChildEditorPage();
                }
            }

            return appPage ?? new AppShell();
        }
    }
}
