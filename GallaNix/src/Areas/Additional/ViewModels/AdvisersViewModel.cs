/*
 * Supplies the advisers list and opens the details page when an item is tapped. The constructor
 * builds the list with one hard-coded adviser whose TapCommand points to this view model's
 * navigation command. A tap stores the item for the details page type under
 * AdviserDetailsViewModel.AdviserKey, then navigates by Shell route. AdviserDetailsViewModel reads
 * the item back on appearing.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using GallaNix.Areas.Additional.ViewModels.Items;
using GallaNix.Areas.Additional.Views;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using XamarinForms.Core.Infrastructure.Navigation;
using XamarinForms.Core.ViewModels;

namespace GallaNix.Areas.Additional.ViewModels
{
    public sealed class AdvisersViewModel : ViewModelBase
    {
        private ObservableCollection<AdviserItemViewModel> _items = new ObservableCollection<AdviserItemViewModel>();

        public AdvisersViewModel()
        {
            Items = new ObservableCollection<AdviserItemViewModel>
            {
                new AdviserItemViewModel(
                    "Мария Соколова",
                    "img_advisers_expert.jpg",
                    "Меня зовут Мария Соколова. Я сомнолог | консультант по детскому сну. Автор собственной методики по коррекции нарушений сна детей и проекта о здоровом взрослом и детском сне 'Спокойный сон'. По моему методу тысячи мам обеспечили качественный сон детям без обязательного обучения самостоятельному засыпанию. СЗ становится прекрасным подарком, который ребенок дарит маме сам.",
                    "https://www.instagram.com/example_adviser/")
                {
                    // Wiring the tap here lets the item start navigation without a reference to
                    // this view model.
                    TapCommand = GoToDetailsCommand
                },
            };
        }

        private ICommand GoToDetailsCommand
        {
            get { return new AsyncCommand<AdviserItemViewModel>(OnGoToDetails); }
        }

        private async Task OnGoToDetails(AdviserItemViewModel item)
        {
            // A null item is ignored, so a tap without a bound parameter does nothing.
            if (item == null)
            {
                return;
            }

            if (InputTransparent)
            {
                return;
            }

            // Busy flag that blocks repeat taps until the Shell navigation completes and the flag
            // is cleared.
            InputTransparent = true;

            // The parameter must be registered before GoToAsync so the details page finds it when
            // it appears.
            NavigationHelper.AddNavigationParameterByPageType(typeof(AdviserDetailsPage),
                AdviserDetailsViewModel.AdviserKey, item);

            await Shell.Current.GoToAsync(Routes.AdviserDetailsPage);

            InputTransparent = false;
        }

        public ObservableCollection<AdviserItemViewModel> Items
        {
            get
            {
                return _items;
            }
            private set
            {
                SetProperty(ref _items, value);
            }
        }
    }
}
