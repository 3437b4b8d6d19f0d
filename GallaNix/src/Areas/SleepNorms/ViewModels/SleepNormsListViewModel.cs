using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using GallaNix.Areas.SleepList.Views;
using GallaNix.Areas.SleepNorms.ViewModels.Items;
using GallaNix.DAL.Repositories;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Infrastructure.Services;
using GallaNix.Resources;
using Xamarin.Core.Extensions;
using Xamarin.Core.Helpers;
using Xamarin.Core.Infrastructure.Container;
using Xamarin.Forms;
using XamarinForms.Core.Controls.BottomSheets.Models;
using XamarinForms.Core.Infrastructure.Navigation;
using XamarinForms.Core.ViewModels;

namespace GallaNix.Areas.SleepNorms.ViewModels
{
    /// <summary>
    /// View model for the sleep-norms list: loads norms from the cache, orders them by starting
    /// month and routes the per-item menu actions (enable/disable, edit, delete) plus add and
    /// restore-defaults.
    /// </summary>
    public sealed class SleepNormsListViewModel : ViewModelBase
    {
        private readonly ISleepNormRepository _sleepNormRepository;
        private readonly ICacheService _cacheService;
        private readonly IBillingFacade _billingFacade;
        private readonly IRewardedAdvFacade _rewardedAdvFacade;
        private ObservableCollection<SleepNormItemViewModel> _items;

        public override Task OnAppearingAsync(IDictionary<string, object> navigationParameters)
        {
            // Reloads only on the first appearance or when another page flagged "NeedRefreshData";
            // otherwise the already built Items are kept as they are.
            if (navigationParameters.ContainsKey("NeedRefreshData") || !IsInitCompleted)
            {
                LoadNorms();
                IsInitCompleted = true;
            }

            return base.OnAppearingAsync(navigationParameters);
        }

        public SleepNormsListViewModel()
        {
            _sleepNormRepository = FastContainer.Resolve<ISleepNormRepository>();
            _cacheService = FastContainer.Resolve<ICacheService>();
            _billingFacade = FastContainer.Resolve<IBillingFacade>();
            _rewardedAdvFacade = FastContainer.Resolve<IRewardedAdvFacade>();
        }

        #region commands
        /// <summary>
        /// Each access builds a new command instance; handlers guard against overlap through
        /// InputTransparent rather than command state.
        /// </summary>
        public ICommand AddNormCommand => new Xamarin.CommunityToolkit.ObjectModel.AsyncCommand(OnAddNorm);

        private ICommand ShowMenuCommand => new Xamarin.CommunityToolkit.ObjectModel.AsyncCommand<SleepNormItemViewModel>(OnShowMenu);

        private ICommand EditCommand => new Xamarin.CommunityToolkit.ObjectModel.AsyncCommand<SleepNormItemViewModel>(OnEdit);

        private ICommand DeleteCommand => new Xamarin.CommunityToolkit.ObjectModel.AsyncCommand<SleepNormItemViewModel>(OnDelete);

        private ICommand EnableDisableCommand => new Xamarin.CommunityToolkit.ObjectModel.AsyncCommand<SleepNormItemViewModel>(OnEnableDisable);

        public ICommand ResetNormsCommand => new Xamarin.CommunityToolkit.ObjectModel.AsyncCommand(OnResetNorms);

        #endregion

        #region command handlers
        private async Task OnAddNorm()
        {
            // InputTransparent doubles as a busy flag, so a second tap while navigation is in
            // progress is ignored.
            if (InputTransparent)
            {
                return;
            }

            InputTransparent = true;
            await Shell.Current.GoToAsync(Routes.SleepNormsEditorPage);
            InputTransparent = false;
        }

        private async Task OnShowMenu(SleepNormItemViewModel item)
        {
            if (item == null)
            {
                return;
            }

            // This handler never sets InputTransparent, but it clears it after the sheet closes.
            if (InputTransparent)
            {
                return;
            }

            var editAction = LocalizedResources.Edit_Verb;
            var deleteAction = LocalizedResources.Common_Remove;

            var enableDisableAction = item.IsEnabled ? LocalizedResources.Disable_Verb : LocalizedResources.Enable_Verb;
            var enableDisableIcon = item.IsEnabled ? Icons.BottomSheetOffIcon : Icons.BottomSheetOnIcon;

            var bottomSheetItemsBuilder = new List<BottomSheetItemBase>
            {
                new BottomSheetItemWithIcon(enableDisableIcon, enableDisableAction, false)
                {
                    // The first entry toggles, so its label and icon are chosen from the item's
                    // current IsEnabled state.
                    Command = EnableDisableCommand,
                    CommandParameter = item,
                },

                new BottomSheetItemWithIcon(Icons.EditIcon, editAction, false)
                {
                    Command = EditCommand,
                    CommandParameter = item
                },

                new BottomSheetItemWithIcon(Icons.DeleteIcon, deleteAction, true)
                {
                    Command = DeleteCommand,
                    CommandParameter = item
                }
            };

            var headerText = string.Format(LocalizedResources.Norms_NormsFor, item.PresentationMonthCount);

            await PopupHelper.ShowBottomSheetAsync(bottomSheetItemsBuilder, headerText);
            InputTransparent = false;
        }

        private async Task OnEdit(SleepNormItemViewModel item)
        {
            // The bottom sheet is closed before the null and busy checks, so it goes away even
            // when the action is skipped.
            await PopupHelper.ClosePopupsAsync();
            if (item == null)
            {
                return;
            }

            if (InputTransparent)
            {
                return;
            }

            InputTransparent = true;

            // A clone is passed so edits in the editor do not touch the InnerItem shown in this
            // list until the data is reloaded.
            NavigationHelper.AddNavigationParameterByPageType(typeof(Views.SleepNormsEditorPage),
                "SleepNormToEditKey", item.InnerItem.Clone());

            await Shell.Current.GoToAsync(Routes.SleepNormsEditorPage);
            InputTransparent = false;
        }

        private async Task OnDelete(SleepNormItemViewModel item)
        {
            await PopupHelper.ClosePopupsAsync();
            if (item == null)
            {
                return;
            }

            if (InputTransparent)
            {
                return;
            }

            InputTransparent = true;

            // The cached current-age norm is only cleared when the affected norm is the one
            // covering the child's age.
            if (item.IsCurrentAge)
            {
                _cacheService.NormForCurrentAge = null;
            }

            // The norms cache is cleared before the database write so the next LoadNorms reads
            // fresh data.
            _cacheService.Norms = null;
            await Task.Run(() =>
            {
                _sleepNormRepository.Delete(item.Id);
            });

            // The item is removed locally instead of calling LoadNorms, because LoadNorms would
            // read the cache that was just cleared.
            Items.Remove(item);

            // The sleep list and stats pages depend on norms, so they are told to reload when next
            // shown.
            NavigationHelper.AddNavigationParameterByPageType(typeof(SleepListPage), "NeedRefreshData");
            NavigationHelper.AddNavigationParameterByPageType(typeof(SleepStats.Views.SleepStatsPage), "NeedRefreshData");

            // Removing the first or last row changes which rows get the edge flags, so they are
            // recomputed.
            UiListHelper.SetFirstAndLast(Items);

            InputTransparent = false;
        }

        private async Task OnEnableDisable(SleepNormItemViewModel item)
        {
            await PopupHelper.ClosePopupsAsync();
            if (item == null)
            {
                return;
            }

            if (InputTransparent)
            {
                return;
            }

            InputTransparent = true;

            if (item.IsCurrentAge)
            {
                _cacheService.NormForCurrentAge = null;
            }

            _cacheService.Norms = null;
            await Task.Run(() =>
            {
                // The new state is computed from the item before it is flipped, so the repository
                // receives the target value.
                _sleepNormRepository.EnableDisable(item.Id, !item.IsEnabled);
            });

            // Only the flag is updated in place; the rest of the row stays as built.
            item.IsEnabled = !item.IsEnabled;
            NavigationHelper.AddNavigationParameterByPageType(typeof(SleepListPage), "NeedRefreshData");

            NavigationHelper.AddNavigationParameterByPageType(typeof(SleepStats.Views.SleepStatsPage), "NeedRefreshData");
            InputTransparent = false;
        }

        private async Task OnResetNorms()
        {
            if (InputTransparent)
            {
                return;
            }

            InputTransparent = true;
            IsAnimationVisible = true;
            // Nothing is rewritten unless the user confirms; on cancel only the busy flag and
            // animation are reset.
            var result = await DisplayAlert(LocalizedResources.Warning, LocalizedResources.Norms_RestoreDefault, LocalizedResources.Restore_Verb, LocalizedResources.Cancel);
            if (result)
            {
                await Task.Run(() =>
                {
                    var defaultNorms = DbContextHelper.GetDefaultSleepNorms();
                    // RewriteAll replaces every stored norm, user-added ones included, with the
                    // default set.
                    _sleepNormRepository.RewriteAll(defaultNorms.ToArray());
                });

                // Both caches are cleared after the rewrite so LoadNorms rebuilds from the
                // restored defaults.
                _cacheService.Norms = null;
                _cacheService.NormForCurrentAge = null;
                LoadNorms();
            }

            InputTransparent = false;
            IsAnimationVisible = false;
        }
        #endregion

        #region props
        public ObservableCollection<SleepNormItemViewModel> Items
        {
            get => _items;
            private set => SetProperty(ref _items, value);
        }
        #endregion

        #region private methods
        /// <summary>
        /// Builds the list from the cached norms sorted by MonthMin; requires a selected child and
        /// a non-null Norms cache.
        /// </summary>
        private void LoadNorms()
        {
            var currentAgeInMonth = AgeHelper.GetAgeInMonth(_cacheService.SelectedChild.Birthday);
            var itemsBuilder = new List<SleepNormItemViewModel>();
            foreach (var sleepNorm in _cacheService.Norms.OrderBy(x => x.MonthMin))
            {
                var item = new SleepNormItemViewModel(sleepNorm, currentAgeInMonth, ShowMenuCommand);

                itemsBuilder.Add(item);
            }

            // Edge flags are set on the builder before the collection is created, so the bound
            // list gets them from the start.
            UiListHelper.SetFirstAndLast(itemsBuilder);
            Items = new ObservableCollection<SleepNormItemViewModel>(itemsBuilder);
        }
        #endregion
    }
}
