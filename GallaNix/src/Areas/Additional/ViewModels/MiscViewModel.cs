/*
 * Backs the miscellaneous menu screen: the list of child profiles, plus navigation to settings,
 * backup, dictionaries, about, advisers, the time calculator and billing. Data loads on first
 * appearance or when another screen has queued the "NeedRefreshData" parameter. Each child row
 * opens a bottom sheet whose items select, edit or remove that profile. InputTransparent acts as a
 * busy flag: every handler returns early while it is set and clears it when done, so taps can't
 * overlap. Selecting or removing a profile queues "NeedRefreshData" for the sleep list page, and
 * selecting also queues it for the stats page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using GallaNix.Areas.Additional.ViewModels.Items;
using GallaNix.DAL.Models.Children;
using GallaNix.Infrastructure;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Infrastructure.Services;
using GallaNix.Infrastructure.Settings;
using GallaNix.Resources;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Core.Extensions;
using Xamarin.Core.Infrastructure.Container;
using Xamarin.Essentials;
using Xamarin.Forms;
using XamarinForms.Core.Controls.BottomSheets.Models;
using XamarinForms.Core.Infrastructure.Navigation;
using XamarinForms.Core.ViewModels;

namespace GallaNix.Areas.Additional.ViewModels
{
    public sealed class MiscViewModel : ViewModelBase
    {
        /// <summary>
        /// Navigation parameter key under which a cloned child record is handed to the child editor
        /// page.
        /// </summary>
        public const String ProfileToEditKey = "ProfileToEdit";

        private readonly ISleepFacade _sleepFacade;
        private readonly IChildrenFacade _childrenFacade;
        private readonly ICacheService _cacheService;
        private readonly IBillingFacade _billingFacade;

        private Boolean _isBillingVisible;

        public override async Task OnAppearingAsync(IDictionary<String, Object> navigationParameters)
        {
            // Reloads once per view model, then only when the refresh key is present among the
            // parameters.
            if (!IsInitCompleted || navigationParameters.ContainsKey("NeedRefreshData"))
            {
                // Set before loading and cleared after it, so no handler runs against a
                // half-loaded Children list.
                InputTransparent = true;

                await InitAsync();

                IsInitCompleted = true;
                InputTransparent = false;
            }
        }

        private ObservableCollection<ChildItemViewModel> _children = new ObservableCollection<ChildItemViewModel>();

        public MiscViewModel()
        {
            _sleepFacade = FastContainer.Resolve<ISleepFacade>();
            _childrenFacade = FastContainer.Resolve<IChildrenFacade>();
            _cacheService = FastContainer.Resolve<ICacheService>();
            _billingFacade = FastContainer.Resolve<IBillingFacade>();
        }

        /// <summary>
        /// Each read builds a new AsyncCommand, so a binding gets a fresh instance each time it
        /// reads the property.
        /// </summary>
        public ICommand AddProfileCommand { get { return new AsyncCommand(OnAddProfile); } }

        /// <summary>
        /// Passed to every child row as its tap command, so tapping a row opens that child's action
        /// menu.
        /// </summary>
        private ICommand ShowMenuCommand { get { return new AsyncCommand<ChildItemViewModel>(OnShowMenu); } }

        public ICommand GoToIndicatorsCommand { get { return new AsyncCommand(OnGoToIndicators); } }
        public ICommand GoToBackupCommand { get { return new AsyncCommand(OnGoToBackup); } }
        
        public ICommand GoToSettingsCommand { get { return new AsyncCommand(OnGoToSettings); } }
        
        public ICommand GoToDictionariesCommand { get { return new AsyncCommand(OnGoToDictionaries); } }
        
        public ICommand GoToAboutCommand { get { return new AsyncCommand(OnGoToAbout); } }
        
        public ICommand GoToBillingCommand { get { return new AsyncCommand(OnGoToBilling); } }

        public ICommand GoToAdvisersCommand { get { return new AsyncCommand(OnGoToAdvisers); } }
        
        public ICommand ShowTimeCalcCommand { get { return new AsyncCommand(OnShowSleepCalc); } }

        private ICommand SelectChildCommand { get { return new AsyncCommand<ChildItemViewModel>(OnSelectProfile); } }

        private ICommand EditChildCommand { get { return new AsyncCommand<ChildItemViewModel>(OnEditProfile); } }

        private ICommand RemoveChildCommand { get { return new AsyncCommand<ChildItemViewModel>(OnRemoveChild); } }

        private async Task OnAddProfile()
        {
            if (InputTransparent)
                return;

            InputTransparent = true;

            await Shell.Current.GoToAsync(Routes.ChildEditorPage);

            InputTransparent = false;
        }

        private async Task OnShowMenu(ChildItemViewModel item)
        {
            if (item == null)
                return;
            
            List<BottomSheetItemBase> items = new List<BottomSheetItemBase>();

            // Select is offered only for a child that isn't already selected.
            if (!item.IsSelected)
            {
                items.Add(new BottomSheetItemWithIcon(Icons.CheckMarkIcon, LocalizedResources.Select_Verb)
                {
                    Command = SelectChildCommand,
                    CommandParameter = item
                });
            }
            items.Add(new BottomSheetItemWithIcon(Icons.EditIcon, LocalizedResources.Edit_Verb)
            {
                Command = EditChildCommand,
                CommandParameter = item
            });
            // Remove is offered only when more than one profile exists, so this menu can never
            // remove the last profile.
            if (Children.Count > 1)
            { 
                items.Add(new BottomSheetItemWithIcon(Icons.DeleteIcon, LocalizedResources.Common_Remove, true)
                {
                    Command = RemoveChildCommand,
                    CommandParameter = item
                });
            }

            await PopupHelper.ShowBottomSheetAsync(items, item.Name);
        }

        private async Task OnGoToIndicators()
        {
            if (InputTransparent)
                return;

            InputTransparent = true;

            await Shell.Current.GoToAsync(Routes.SleepNormsListPage);

            InputTransparent = false;
        }

        private async Task OnGoToBackup()
        {
            if (InputTransparent)
                return;

            InputTransparent = true;

            await Shell.Current.GoToAsync(Routes.SettingsBackupPage);

            InputTransparent = false;
        }

        private async Task OnGoToSettings()
        {
            if (InputTransparent)
                return;

            InputTransparent = true;

            await Shell.Current.GoToAsync(Routes.SettingsPage);

            InputTransparent = false;
        }

        private async Task OnGoToDictionaries()
        {
            if (InputTransparent)
                return;

            InputTransparent = true;
            
            await Shell.Current.GoToAsync(Routes.SettingsKnowledgeBasePage);

            InputTransparent = false;
        }

        private async Task OnGoToAbout()
        {
            if (InputTransparent)
                return;

            InputTransparent = true;

            await Shell.Current.GoToAsync(Routes.AboutPage);

            InputTransparent = false;
        }

        private async Task OnGoToBilling()
        {
            if (InputTransparent)
                return;

            InputTransparent = true;

            // Billing opens only with internet access; otherwise an error popup is shown and no
            // navigation happens.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                await Shell.Current.GoToAsync(Routes.BillingPage);
            else
                await PopupHelper.ShowErrorAsync(LocalizedResources.Error_NoNetwork);
            
            InputTransparent = false;
        }

        private async Task OnGoToAdvisers()
        {
            if (InputTransparent)
                return;

            InputTransparent = true;
            
            await Shell.Current.GoToAsync(Routes.AdvisersPage);

            InputTransparent = false;
        }

        private async Task OnShowSleepCalc()
        {
            if (InputTransparent)
                return;

            InputTransparent = true;

            await Shell.Current.GoToAsync(Routes.TimeCalcPage);

            InputTransparent = false;
        }

        public ObservableCollection<ChildItemViewModel> Children
        {
            get { return _children; }
            private set { SetProperty(ref _children, value); }
        }

        /// <summary>
        /// Support is shown only when the selected language setting equals "ru".
        /// </summary>
        public Boolean IsSupportVisible { get { return LanguageSettings.SelectedLanguage == "ru"; } }
        
        public Boolean IsBillingVisible
        {
            get { return _isBillingVisible; }
            private set { SetProperty(ref _isBillingVisible, value); }
        }

        /// <summary>
        /// Children are read on a background task, then wrapped with the menu command on the
        /// calling context before Children is replaced.
        /// </summary>
        private async Task InitAsync()
        {
            ChildItemDb[] children = await Task.Run(() => _childrenFacade.GetAll());

            ChildItemViewModel[] items = children.Select(x => new ChildItemViewModel(x, ShowMenuCommand)).ToArray();
            // With one child, the separator keeps its default of false; with several, every row
            // but the last shows one.
            if (items.Length > 1)
            {
                for (int i = 0; i < items.Length; i++)
                {
                    items[i].IsSeparatorVisible = i != items.Length - 1;
                }
            }
            Children = new ObservableCollection<ChildItemViewModel>(items);
            
            // The billing entry stays visible until the full-version purchase is reported as
            // active.
            Boolean isPurchased = await Task.Run(() => _billingFacade.IsActive(BillingNames.SleepTrackerFullVersionNew));
            IsBillingVisible = !isPurchased;
        }

        private async Task OnSelectProfile(ChildItemViewModel item)
        {
            // Popups are closed first so that the bottom sheet which raised this command goes away
            // even when the handler then returns early.
            await PopupHelper.ClosePopupsAsync();

            if (item?.InnerItem == null)
                return;

            if (InputTransparent)
                return;

            InputTransparent = true;

            await OnSelectProfileImplementation(item);

            InputTransparent = false;
        }

        /// <summary>
        /// Shared by OnSelectProfile and OnRemoveChild; it sets no busy flag itself, because both
        /// callers already hold it.
        /// </summary>
        private async Task OnSelectProfileImplementation(ChildItemViewModel item)
        {
            await Task.Run(() =>
            {
                // Persists the selection on a background task before any flags in the list change.
                _childrenFacade.SelectChild(item.InnerItem);
            });
            
            // Clears every other row by id, so exactly one row ends up selected even if the item
            // instance differs from the stored one.
            foreach (ChildItemViewModel child in Children.Where(x => x.InnerItem.Id != item.InnerItem.Id))
            {
                child.IsSelected = false;
            }

            item.IsSelected = true;

            // Clearing the cached child makes the next reader load the newly selected profile
            // instead of the old one.
            _cacheService.SelectedChild = null;
            
            // Queues a reload for the sleep list and stats pages, which their OnAppearingAsync
            // detects through the "NeedRefreshData" key.
            NavigationHelper.AddNavigationParameterByPageType(typeof(GallaNix.Areas.SleepList.Views.SleepListPage), "NeedRefreshData");
            NavigationHelper.AddNavigationParameterByPageType(typeof(GallaNix.Areas.SleepStats.Views.SleepStatsPage), "NeedRefreshData");
        }

        private async Task OnEditProfile(ChildItemViewModel item)
        {
            await PopupHelper.ClosePopupsAsync();

            if (InputTransparent)
                return;

            InputTransparent = true;

            // The editor receives a clone, so edits that are abandoned leave this row's record
            // unchanged.
            ChildItemDb profile = item.InnerItem.Clone();

            NavigationHelper.AddNavigationParameterByPageType(typeof(GallaNix.Areas.Children.Views.ChildEditorPage), ProfileToEditKey, profile);

            await Shell.Current.GoToAsync(Routes.ChildEditorPage);

            InputTransparent = false;
        }

        private async Task OnRemoveChild(ChildItemViewModel item)
        {
            await PopupHelper.ClosePopupsAsync();

            if (item?.InnerItem == null)
                return;

            if (InputTransparent)
                return;

            InputTransparent = true;

            Boolean canDeleteProfile = true;
            // Confirmation is asked only if the child has recorded sleeps; a child without sleeps
            // is removed without a prompt.
            if (await Task.Run(() => _sleepFacade.HasSleepsForChild(item.InnerItem.Id)))
            {
                canDeleteProfile = await DisplayAlert(
                    LocalizedResources.Warning,
                    String.Format(LocalizedResources.ChildEditor_RemoveWithSleeps, item.Name),
                    LocalizedResources.Yes,
                    LocalizedResources.No);
            }
            
            if (canDeleteProfile)
            {
                // Sleeps are removed before the child record, and both steps run on one background
                // task.
                await Task.Run(() =>
                {
                    _sleepFacade.RemoveSleepsByChildId(item.InnerItem.Id);
                    
                    ChildItemDb child = item.InnerItem.Clone();
                    _childrenFacade.Remove(child.Id);
                });

                // A selected child hands selection to a neighbour before removal: for rows A, B,
                // C, removing selected B selects A, and removing selected A selects B through
                // ElementAtOrDefault(1).
                if (item.IsSelected)
                {
                    Int32 selectedIndex = Children.IndexOf(item);
                    ChildItemViewModel model = selectedIndex > 0 ? Children[selectedIndex - 1] : Children.ElementAtOrDefault(1);
                    if (model != null)
                    {
                        await OnSelectProfileImplementation(model);
                    }
                }

                // Removal happens after the neighbour is chosen, so the index used above still
                // points at the removed row.
                Children.Remove(item);

                // Separators are recomputed because the row that was last may have been removed
                // and a new row is now last.
                for (int index = 0; index < Children.Count; index++)
                {
                    Children[index].IsSeparatorVisible = index != Children.Count - 1;
                }

                // Only the sleep list is queued here; stats are queued by
                // OnSelectProfileImplementation when a new child is selected.
                NavigationHelper.AddNavigationParameterByPageType(typeof(GallaNix.Areas.SleepList.Views.SleepListPage), "NeedRefreshData");
            }

            InputTransparent = false;
        }
    }
}
