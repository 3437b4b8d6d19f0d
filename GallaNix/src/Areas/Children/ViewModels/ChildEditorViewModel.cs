/*
 * Backs a screen for creating or editing one child record. OnAppearingAsync reads the navigation
 * parameters, chooses the title, button text and close icon, and copies the incoming child into a
 * working item and a baseline item. The bound properties read and write only the working item.
 * OnSave checks the name rule, stores a copy of the working item off the UI thread and clears the
 * cached selected child. It then either selects the child and replaces the main page, or flags
 * other pages to refresh and navigates back.
 */
using GallaNix.DAL.Models.Children;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Infrastructure.Services;
using GallaNix.Resources;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Core.Extensions;
using Xamarin.Core.Infrastructure.Container;
using Xamarin.Forms;
using XamarinForms.Core.Extensions;
using XamarinForms.Core.Infrastructure.Navigation;
using XamarinForms.Core.ViewModels;

namespace GallaNix.Areas.Children.ViewModels
{
    public sealed class ChildEditorViewModel : ValidationViewModelBase
    {
        private readonly IChildrenFacade _childrenFacade;
        private readonly ICacheService _profileService;
        private string _pageTitle;
        private string _buttonText;
        private ImageSource _closeIcon;
        private bool _isFromAppStart;
        /// <summary>
        /// Working copy that the Name, Birthday and IsMale bindings edit.
        /// </summary>
        private ChildItemDb _innerItem = new ChildItemDb();
        /// <summary>
        /// Baseline kept so OnDisappearing can tell whether the birthday was changed.
        /// </summary>
        private ChildItemDb _originalItem = new ChildItemDb();

        public const string FromAppStartKey = "FromAppStart";

        #region Overrides 

        public override async Task OnAppearingAsync(IDictionary<string, object> navigationParameters)
        {
            ChildItemDb childToEdit = null;

            // Only the presence of the key matters; its value is never read.
            IsFromAppStart = navigationParameters.ContainsKey(FromAppStartKey);

            if (navigationParameters.ContainsKey("ProfileToEdit"))
                childToEdit = navigationParameters["ProfileToEdit"] as ChildItemDb;

            // A missing parameter, or one that is not a ChildItemDb, gives a blank item with Id 0,
            // which later selects the "new child" title.
            if (childToEdit is null)
                childToEdit = new ChildItemDb();

            // In app-start mode the screen always reads as "create", whatever the item's Id.
            if (_isFromAppStart)
            {
                CloseIcon = Icons.DeleteIcon;
                PageTitle = LocalizedResources.ChildEditor_NewChildTitle;
                ButtonText = LocalizedResources.Common_Create;
            }
            else
            {
                CloseIcon = Icons.PrevDayIcon;

                if (childToEdit.Id == 0)
                {
                    PageTitle = LocalizedResources.ChildEditor_NewChildTitle;
                    ButtonText = LocalizedResources.Common_Create;
                }
                else
                {
                    PageTitle = LocalizedResources.ChildEditor_EditChildTitle;
                    ButtonText = LocalizedResources.Common_Save;
                }
            }

            // Both fields are reassigned on every appearance, so edits from an earlier visit are
            // discarded.
            _innerItem = childToEdit.Clone();
            _originalItem = childToEdit.Clone();

            // The backing object was replaced without going through the setters, so bindings must
            // be told to re-read these values.
            OnPropertyChanged(nameof(Name));
            OnPropertyChanged(nameof(Birthday));
            OnPropertyChanged(nameof(IsMale));

            // Validating at once means an empty name shows its error and blocks saving before the
            // user types anything.
            ValidateProperty(nameof(Name));

            await base.OnAppearingAsync(navigationParameters);
        }

        public override void OnDisappearing()
        {
            // Only a birthday change flags the sleep pages. Edits to name or sex do not. The check
            // uses the working copy, so it runs whether or not Save was pressed.
            if (_originalItem.Birthday != _innerItem.Birthday)
            {
                NavigationHelper.AddNavigationParameterByPageType(typeof(Areas.SleepList.Views.SleepListPage), "NeedRefreshData");
                NavigationHelper.AddNavigationParameterByPageType(typeof(Areas.SleepStats.Views.SleepStatsPage), "NeedRefreshData");
            }
        }

        #endregion

        public ChildEditorViewModel()
        {
            _childrenFacade = FastContainer.Resolve<IChildrenFacade>();
            _profileService = FastContainer.Resolve<ICacheService>();

            // The rule fails on null or empty only, so a name made only of spaces passes it.
            AddValidationFor(nameof(Name))
                .When(() => string.IsNullOrEmpty(Name))
                .Show(LocalizedResources.ChildEditor_Validation_Error1);
        }

        #region Commands

        public AsyncCommand SaveCommand
        {
            // Each read builds a new command object.
            get => new AsyncCommand(OnSave);
        }

        private async Task OnSave()
        {
            if (HasErrors)
            {
                // Name is the only validated property, so its first error is the message shown.
                await PopupHelper.ShowErrorAsync(GetFirstError(nameof(Name)), "");
                return;
            }

            var itemToSave = _innerItem.Clone();
            // The selection flag is set from the working item after cloning, so the stored copy
            // carries it.
            itemToSave.IsSelected = _innerItem.IsSelected;

            // Awaited so that the cache reset and navigation happen only after AddOrUpdate
            // finishes.
            await Task.Run(() =>
            {
                _childrenFacade.AddOrUpdate(itemToSave);
            });

            _profileService.SelectedChild = null;

            if (_isFromAppStart)
            {
                _childrenFacade.SelectChild(itemToSave);
                // Replacing the main page ends the start-up flow, so there is no page to go back
                // to.
                Application.Current.MainPage = new AppShell();
            }
            else
            {
                NavigationHelper.AddNavigationParameterByPageType(typeof(Areas.Additional.Views.MiscPage), "NeedRefreshData");
                NavigationHelper.AddNavigationParameterByPageType(typeof(Areas.SleepList.Views.SleepListPage), "NeedRefreshData");
                NavigationHelper.AddNavigationParameterByPageType(typeof(Areas.SleepStats.Views.SleepStatsPage), "NeedRefreshData");

                await Shell.Current.GoBack();
            }
        }

        protected override async void OnClose()
        {
            // Closing is blocked while no child is stored, so the user cannot leave without
            // creating one.
            if (!_childrenFacade.HasChildren())
            {
                await PopupHelper.ShowErrorAsync(LocalizedResources.ChildEditor_Error_ZeroChildren, "");
                return;
            }

            await Shell.Current.GoBack();
        }

        #endregion

        #region Public API

        public string Name
        {
            get => _innerItem.Name;
            set
            {
                _innerItem.Name = value;
                // Validation runs before the notifications so that NameFirstError and HasNameError
                // reflect the new value.
                ValidateProperty(nameof(Name));

                OnPropertyChanged(nameof(NameFirstError));
                OnPropertyChanged(nameof(HasNameError));
                OnPropertyChanged(nameof(Name));
            }
        }

        public DateTime Birthday
        {
            get => _innerItem.Birthday;
            set
            {
                _innerItem.Birthday = value;
                OnPropertyChanged(nameof(Birthday));
                // BirthdayFormatted is computed from Birthday, so it has to be announced here.
                OnPropertyChanged(nameof(BirthdayFormatted));
            }
        }

        /// <summary>
        /// Дата рождения - форматированная строка
        /// </summary>
        public FormattedString BirthdayFormatted
        {
            get => GetSingleRowFormattedDate(Birthday);
        }

        public DateTime MaximumDate
        {
            // Evaluated on every read, so it follows the current date.
            get => DateTime.Today;
        }

        public bool IsMale
        {
            // Sex is stored as an int, and any value other than Boy reads as false. The setter
            // only ever writes Boy or Girl.
            get => _innerItem.Sex == (int)BabyGender.Boy;
            set
            {
                if (value)
                    _innerItem.Sex = (int)BabyGender.Boy;
                else
                    _innerItem.Sex = (int)BabyGender.Girl;

                OnPropertyChanged(nameof(IsMale));
            }
        }

        public string NameFirstError
        {
            get => GetFirstError(nameof(Name));
        }

        public bool HasNameError
        {
            get => !string.IsNullOrWhiteSpace(NameFirstError);
        }

        public string PageTitle
        {
            get => _pageTitle;
            private set => SetProperty(ref _pageTitle, value);
        }

        public string ButtonText
        {
            get => _buttonText;
            private set => SetProperty(ref _buttonText, value);
        }

        public ImageSource CloseIcon
        {
            get => _closeIcon;
            private set => SetProperty(ref _closeIcon, value);
        }

        public bool IsFromAppStart
        {
            get => _isFromAppStart;
            private set => SetProperty(ref _isFromAppStart, value);
        }

        #endregion
        #region Helpers

        private static FormattedString GetSingleRowFormattedDate(DateTime date)
        {
            var result = new FormattedString();

            // Uses the current culture for the month name, so for example 5 March 2021 renders as
            // "05 March 2021" in English.
            var txt = new Span { Text = $"{date.ToString("dd MMMM yyyy")}" };

            // Gives the span separate colours for the light and dark app themes.
            txt.SetAppThemeColor(Span.TextColorProperty, Colors.PrimaryTextColorLight, Colors.PrimaryTextColorDark);

            result.Spans.Add(txt);

            return result;
        }

        #endregion
    }
}
