/*
 * Edits one sleep norm for the selected child: a month range plus optional min/max pairs for night
 * sleep, day sleep, wake time and day-sleep count. OnAppearingAsync fills the backing fields
 * either from the norm passed under SleepNormToEditKey or, for a new norm, from the default norm
 * whose month range contains the child's age. From then on, each bound setter copies its value
 * into an empty partner bound and rebuilds Preview from GetSleepNorm. SaveCommand rejects an
 * all-empty norm, asks before replacing a norm with the same month range, refuses overlapping
 * ranges, then saves through the repository, drops the cached norms and navigates back with a
 * refresh flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using GallaNix.Areas.SleepNorms.ViewModels.Items;
using GallaNix.Areas.SleepNorms.Views;
using GallaNix.DAL;
using GallaNix.DAL.Models.Norms;
using GallaNix.DAL.Repositories;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Infrastructure.Services;
using GallaNix.Resources;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Core.Extensions;
using Xamarin.Core.Helpers;
using Xamarin.Core.Infrastructure.Container;
using Xamarin.Forms;
using XamarinForms.Core.Extensions;
using XamarinForms.Core.Infrastructure.Navigation;
using XamarinForms.Core.ViewModels;

namespace GallaNix.Areas.SleepNorms.ViewModels
{
    public sealed class SleepNormsEditorViewModel : ViewModelBase
    {
        /// <summary>
        /// Repository that persists the edited norm in OnSave.
        /// </summary>
        private readonly ISleepNormRepository _sleepNormRepository;
        /// <summary>
        /// Supplies the selected child's birthday and the list of existing norms, and is cleared
        /// after a save.
        /// </summary>
        private readonly ICacheService _cacheService;

        /// <summary>
        /// Working copy of the norm being edited; only its Id is read after OnAppearingAsync, to
        /// tell the edited norm apart from other stored norms and to carry the Id into
        /// GetSleepNorm.
        /// </summary>
        private SleepNormDb _innerItem = new SleepNormDb();
        private SleepNormItemViewModel _preview;
        private int _monthMin;
        private int _monthMax;

        /// <summary>
        /// Child's age in months, taken when the page appears; passed to every Preview and used to
        /// pick the default norm for a new entry.
        /// </summary>
        private int _currentAge;

        private TimeSpan _nightTimeMin = TimeSpan.Zero;
        private TimeSpan _nightTimeMax;
        private TimeSpan _dayTimeMin;
        private TimeSpan _dayTimeMax;
        private TimeSpan _wakeTimeMin;
        private TimeSpan _wakeTimeMax;
        private int _daySleepCountMin;
        private int _daySleepCountMax;

        /// <summary>
        /// Navigation parameter key under which the caller passes the SleepNormDb to edit; a
        /// missing key or a null value starts a new norm.
        /// </summary>
        public const string SleepNormToEditKey = "SleepNormToEditKey";

        public SleepNormsEditorViewModel()
        {
            _sleepNormRepository = FastContainer.Resolve<ISleepNormRepository>();
            _cacheService = FastContainer.Resolve<ICacheService>();

            // Gives Preview a value before OnAppearingAsync replaces it with one built from the
            // real norm and age.
            Preview = new SleepNormItemViewModel(new SleepNormDb(), 1, null);
        }

        /// <summary>
        /// Fills the backing fields directly rather than through the property setters, so their
        /// mirroring and Preview rebuilds do not run one field at a time; the notifications at the
        /// end then refresh the bindings in one pass.
        /// </summary>
        public override Task OnAppearingAsync(IDictionary<string, object> navigationParameters)
        {
            SleepNormDb norm = null;

            if (navigationParameters.ContainsKey(SleepNormToEditKey))
            {
                norm = (SleepNormDb)navigationParameters[SleepNormToEditKey];
            }

            if (norm == null)
            {
                norm = new SleepNormDb();
            }
            // Edits a Clone of the passed norm rather than the navigation parameter object itself.
            _innerItem = norm.Clone();

            // Age is recomputed from SelectedChild on every appearance, so it must be set before
            // OnAppearingAsync runs.
            _currentAge = AgeHelper.GetAgeInMonth(_cacheService.SelectedChild.Birthday);

            // An Id of 0 marks a norm not yet stored, as new SleepNormDb() leaves it.
            if (_innerItem.Id == 0)
            {
                _monthMin = _currentAge;
                // A new norm starts as a single-month range at the current age, except at age 0,
                // where it becomes 0–1; for example, age 5 gives 5–5.
                _monthMax = _currentAge == 0 ? 1 : _currentAge;

                // Takes the first default norm whose month range contains the current age, using
                // the three-argument IsIntersected; when none matches, every bound keeps its field
                // default.
                var normByAge = DbContextHelper
                    .GetDefaultSleepNorms()
                    .FirstOrDefault(x => IntHelper.IsIntersected(x.MonthMin, x.MonthMax, _currentAge));

                if (normByAge != null)
                {
                    // Each stored pair is copied only when both of its bounds have values, and
                    // minute counts become TimeSpans for the pickers; a pair with one side null
                    // stays at zero.
                    if (normByAge.NightSleepDurationMin.HasValue && normByAge.NightSleepDurationMax.HasValue)
                    {
                        var nightTimeMin = TimeSpan.FromMinutes(normByAge.NightSleepDurationMin.Value);
                        var nightTimeMax = TimeSpan.FromMinutes(normByAge.NightSleepDurationMax.Value);
                        _nightTimeMin = nightTimeMin;
                        _nightTimeMax = nightTimeMax;
                    }

                    if (normByAge.DaySleepDurationMin.HasValue && normByAge.DaySleepDurationMax.HasValue)
                    {
                        var dayTimeMin = TimeSpan.FromMinutes(normByAge.DaySleepDurationMin.Value);
                        var dayTimeMax = TimeSpan.FromMinutes(normByAge.DaySleepDurationMax.Value);
                        _dayTimeMin = dayTimeMin;
                        _dayTimeMax = dayTimeMax;
                    }

                    if (normByAge.DaySleepCountMin.HasValue && normByAge.DaySleepCountMax.HasValue)
                    {
                        _daySleepCountMin = normByAge.DaySleepCountMin.Value;
                        _daySleepCountMax = normByAge.DaySleepCountMax.Value;
                    }

                    if (normByAge.WakeDurationMin.HasValue && normByAge.WakeDurationMax.HasValue)
                    {
                        var wakeTimeMin = TimeSpan.FromMinutes(normByAge.WakeDurationMin.Value);
                        var wakeTimeMax = TimeSpan.FromMinutes(normByAge.WakeDurationMax.Value);
                        _wakeTimeMin = wakeTimeMin;
                        _wakeTimeMax = wakeTimeMax;
                    }
                }
            }
            else
            {
                // Existing norm: the month range and each fully populated pair come from the
                // stored values, with the same both-sides-present rule as the defaults above.
                _monthMin = _innerItem.MonthMin;
                _monthMax = _innerItem.MonthMax;

                if (_innerItem.NightSleepDurationMin.HasValue && _innerItem.NightSleepDurationMax.HasValue)
                {
                    var nightTimeMin = TimeSpan.FromMinutes(_innerItem.NightSleepDurationMin.Value);
                    var nightTimeMax = TimeSpan.FromMinutes(_innerItem.NightSleepDurationMax.Value);
                    _nightTimeMin = nightTimeMin;
                    _nightTimeMax = nightTimeMax;
                }

                if (_innerItem.DaySleepDurationMin.HasValue && _innerItem.DaySleepDurationMax.HasValue)
                {
                    var dayTimeMin = TimeSpan.FromMinutes(_innerItem.DaySleepDurationMin.Value);
                    var dayTimeMax = TimeSpan.FromMinutes(_innerItem.DaySleepDurationMax.Value);
                    _dayTimeMin = dayTimeMin;
                    _dayTimeMax = dayTimeMax;
                }

                if (_innerItem.DaySleepCountMin.HasValue && _innerItem.DaySleepCountMax.HasValue)
                {
                    _daySleepCountMin = _innerItem.DaySleepCountMin.Value;
                    _daySleepCountMax = _innerItem.DaySleepCountMax.Value;
                }

                if (_innerItem.WakeDurationMin.HasValue && _innerItem.WakeDurationMax.HasValue)
                {
                    var wakeTimeMin = TimeSpan.FromMinutes(_innerItem.WakeDurationMin.Value);
                    var wakeTimeMax = TimeSpan.FromMinutes(_innerItem.WakeDurationMax.Value);
                    _wakeTimeMin = wakeTimeMin;
                    _wakeTimeMax = wakeTimeMax;
                }
            }

            // If building the preview throws, the exception is only written to the console and the
            // previous Preview stays in place.
            try
            {
                Preview = new SleepNormItemViewModel(_innerItem, _currentAge, null);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }

            // These notifications are the only ones raised for the values set above, because the
            // fields were written directly.
            OnPropertyChanged(nameof(MonthMin));
            OnPropertyChanged(nameof(MonthMax));
            OnPropertyChanged(nameof(NightTimeMin));
            OnPropertyChanged(nameof(NightTimeMax));
            OnPropertyChanged(nameof(DayTimeMin));
            OnPropertyChanged(nameof(DayTimeMax));
            OnPropertyChanged(nameof(DaySleepCountMin));
            OnPropertyChanged(nameof(DaySleepCountMax));
            OnPropertyChanged(nameof(WakeTimeMin));
            OnPropertyChanged(nameof(WakeTimeMax));

            return base.OnAppearingAsync(navigationParameters);
        }

        public ICommand ResetNightTimeCommand => new Command(OnResetNightTime);
        public ICommand ResetDayTimeCommand => new Command(OnResetDayTime);
        public ICommand ResetWakeTimeCommand => new Command(OnResetWakeTime);
        public ICommand ResetDaySleepCountCommand => new Command(OnResetDaySleepCount);

        public ICommand SaveCommand => new AsyncCommand(OnSave);

        /// <summary>
        /// Writes the fields directly, so the setters' partner copying and Preview rebuild are
        /// skipped for this reset.
        /// </summary>
        private void OnResetNightTime()
        {
            _nightTimeMin = TimeSpan.Zero;
            OnPropertyChanged(nameof(NightTimeMin));

            _nightTimeMax = TimeSpan.Zero;
            OnPropertyChanged(nameof(NightTimeMax));
        }

        private void OnResetDayTime()
        {
            _dayTimeMin = TimeSpan.Zero;
            OnPropertyChanged(nameof(DayTimeMin));

            _dayTimeMax = TimeSpan.Zero;
            OnPropertyChanged(nameof(DayTimeMax));
        }

        private void OnResetWakeTime()
        {
            _wakeTimeMin = TimeSpan.Zero;
            OnPropertyChanged(nameof(WakeTimeMin));

            _wakeTimeMax = TimeSpan.Zero;
            OnPropertyChanged(nameof(WakeTimeMax));
        }

        /// <summary>
        /// Goes through the setters, unlike the other resets: setting the min to 0 already zeroes
        /// the max, and each assignment rebuilds Preview.
        /// </summary>
        private void OnResetDaySleepCount()
        {
            DaySleepCountMin = 0;
            DaySleepCountMax = 0;
        }

        /// <summary>
        /// InputTransparent doubles as a re-entry guard, so a second tap while a save is in
        /// progress returns at once; both flags are cleared again on the empty-norm exit and at the
        /// end.
        /// </summary>
        private async Task OnSave()
        {
            if (InputTransparent) return;

            InputTransparent = true;
            IsAnimationVisible = true;

            // A norm with every duration at zero and both counts at 0 holds no data, so an error
            // is shown and nothing is saved.
            if (NightTimeMin.IsZero() &&
                NightTimeMax.IsZero() &&
                DayTimeMin.IsZero() &&
                DayTimeMax.IsZero() &&
                WakeTimeMin.IsZero() &&
                WakeTimeMax.IsZero() &&
                DaySleepCountMin == 0 &&
                DaySleepCountMax == 0)
            {
                await PopupHelper.ShowErrorAsync(LocalizedResources.Norms_Editor_Error_Empty);
                InputTransparent = false;
                IsAnimationVisible = false;
                return;
            }

            // The norm is built from the current property values, not from _innerItem, so it
            // reflects everything edited on the page.
            var itemToSave = GetSleepNorm();
            var allNorms = _cacheService.Norms;

            // Order matters: CheckForEquals may set itemToSave.Id to the matching norm's Id, and
            // CheckForIntersection then leaves out that norm because its Id now equals newNorm.Id.
            bool isValid = await CheckForEquals(itemToSave, allNorms);
            if (isValid)
            {
                isValid = await CheckForIntersection(itemToSave, allNorms);
            }

            if (isValid)
            {
                // AddOrUpdate runs on a thread-pool thread, and the page waits for it before
                // leaving.
                await Task.Run(() => { _sleepNormRepository.AddOrUpdate(itemToSave); });

                // Clears the cached norm list so the next reader does not get the list as it was
                // before this save.
                _cacheService.Norms = null;
                // Flags the list page to reload its data when shown again, then returns to it.
                NavigationHelper.AddNavigationParameterByPageType(typeof(SleepNormListPage), "NeedRefreshData");
                await Shell.Current.GoBack();
            }

            InputTransparent = false;
            IsAnimationVisible = false;
        }

        /// <summary>
        /// Read-only summary of the norm as currently edited; it is replaced with a new instance on
        /// every property change instead of being updated in place.
        /// </summary>
        public SleepNormItemViewModel Preview
        {
            get => _preview;
            private set => SetProperty(ref _preview, value);
        }

        /// <summary>
        /// Each month bound setter rebuilds Preview; the two bounds are not checked against each
        /// other here.
        /// </summary>
        public int MonthMin
        {
            get => _monthMin;
            set
            {
                SetProperty(ref _monthMin, value);

                Preview = new SleepNormItemViewModel(GetSleepNorm(), _currentAge, null);
            }
        }

        public int MonthMax
        {
            get => _monthMax;
            set
            {
                SetProperty(ref _monthMax, value);

                Preview = new SleepNormItemViewModel(GetSleepNorm(), _currentAge, null);
            }
        }

        /// <summary>
        /// When the max is still zero, the new min is written into it directly, so a single pick
        /// fills both bounds; for example, setting 10:00 on an empty pair gives 10:00–10:00.
        /// </summary>
        public TimeSpan NightTimeMin
        {
            get => _nightTimeMin;
            set
            {
                SetProperty(ref _nightTimeMin, value);
                OnPropertyChanged(nameof(NightTimeMinText));

                if (_nightTimeMax == TimeSpan.Zero)
                {
                    _nightTimeMax = value;
                    OnPropertyChanged(nameof(NightTimeMax));
                    OnPropertyChanged(nameof(NightTimeMaxText));
                }

                Preview = new SleepNormItemViewModel(GetSleepNorm(), _currentAge, null);
            }
        }

        /// <summary>
        /// Gives an empty FormattedString while the value equals TimeSpan.Zero, so an unset bound
        /// shows no text.
        /// </summary>
        public FormattedString NightTimeMinText => NightTimeMin == TimeSpan.Zero
            ? new FormattedString()
            : StringHelper.GetSecondaryFormattedTime(NightTimeMin);

        /// <summary>
        /// Copies into the min in the same way when IsZero reports it empty, raising both the value
        /// and Text notifications for the min by hand.
        /// </summary>
        public TimeSpan NightTimeMax
        {
            get => _nightTimeMax;
            set
            {
                SetProperty(ref _nightTimeMax, value);
                OnPropertyChanged(nameof(NightTimeMaxText));

                if (_nightTimeMin.IsZero())
                {
                    _nightTimeMin = value;
                    OnPropertyChanged(nameof(NightTimeMin));
                    OnPropertyChanged(nameof(NightTimeMinText));
                }

                Preview = new SleepNormItemViewModel(GetSleepNorm(), _currentAge, null);
            }
        }

        public FormattedString NightTimeMaxText => NightTimeMax.IsGreatThanZero()
            ? StringHelper.GetSecondaryFormattedTime(NightTimeMax)
            : new FormattedString();

        /// <summary>
        /// Day sleep bounds follow the same rule as the night ones: a value entered into either
        /// bound also fills the other while it is still zero.
        /// </summary>
        public TimeSpan DayTimeMin
        {
            get => _dayTimeMin;
            set
            {
                SetProperty(ref _dayTimeMin, value);
                OnPropertyChanged(nameof(DayTimeMinText));

                if (_dayTimeMax.IsZero())
                {
                    _dayTimeMax = value;
                    OnPropertyChanged(nameof(DayTimeMax));
                    OnPropertyChanged(nameof(DayTimeMaxText));
                }

                Preview = new SleepNormItemViewModel(GetSleepNorm(), _currentAge, null);
            }
        }

        public FormattedString DayTimeMinText => DayTimeMin.IsGreatThanZero()
            ? StringHelper.GetSecondaryFormattedTime(DayTimeMin)
            : new FormattedString();

        public TimeSpan DayTimeMax
        {
            get => _dayTimeMax;
            set
            {
                SetProperty(ref _dayTimeMax, value);
                OnPropertyChanged(nameof(DayTimeMaxText));

                if (_dayTimeMin.IsZero())
                {
                    _dayTimeMin = value;
                    OnPropertyChanged(nameof(DayTimeMin));
                    OnPropertyChanged(nameof(DayTimeMinText));
                }

                Preview = new SleepNormItemViewModel(GetSleepNorm(), _currentAge, null);
            }
        }

        public FormattedString DayTimeMaxText => DayTimeMax.IsGreatThanZero()
            ? StringHelper.GetSecondaryFormattedTime(DayTimeMax)
            : new FormattedString();

        /// <summary>
        /// Wake time bounds use the same partner-filling rule as the night and day sleep bounds.
        /// </summary>
        public TimeSpan WakeTimeMin
        {
            get => _wakeTimeMin;
            set
            {
                SetProperty(ref _wakeTimeMin, value);
                OnPropertyChanged(nameof(WakeTimeMinText));

                if (_wakeTimeMax.IsZero())
                {
                    _wakeTimeMax = value;
                    OnPropertyChanged(nameof(WakeTimeMax));
                    OnPropertyChanged(nameof(WakeTimeMaxText));
                }

                Preview = new SleepNormItemViewModel(GetSleepNorm(), _currentAge, null);
            }
        }

        public FormattedString WakeTimeMinText => WakeTimeMin.IsGreatThanZero()
            ? StringHelper.GetSecondaryFormattedTime(WakeTimeMin)
            : new FormattedString();

        public TimeSpan WakeTimeMax
        {
            get => _wakeTimeMax;
            set
            {
                SetProperty(ref _wakeTimeMax, value);
                OnPropertyChanged(nameof(WakeTimeMaxText));

                if (_wakeTimeMin.IsZero())
                {
                    _wakeTimeMin = value;
                    OnPropertyChanged(nameof(WakeTimeMin));
                    OnPropertyChanged(nameof(WakeTimeMinText));
                }

                Preview = new SleepNormItemViewModel(GetSleepNorm(), _currentAge, null);
            }
        }

        public FormattedString WakeTimeMaxText => WakeTimeMax.IsGreatThanZero()
            ? StringHelper.GetSecondaryFormattedTime(WakeTimeMax)
            : new FormattedString();

        /// <summary>
        /// Keeps the count pair consistent: setting the min to 0 zeroes the max, and moving the min
        /// from 0 to 1 sets the max to 1. A jump from 0 straight to 3 leaves the max unchanged, so
        /// GetSleepNorm omits the counts until the max is also set.
        /// </summary>
        public int DaySleepCountMin
        {
            get => _daySleepCountMin;
            set
            {
                if (value == 0)
                {
                    _daySleepCountMax = 0;
                    OnPropertyChanged(nameof(DaySleepCountMax));
                }
                else if (value == 1 && _daySleepCountMin == 0)
                {
                    _daySleepCountMax = 1;
                    OnPropertyChanged(nameof(DaySleepCountMax));
                }

                // SetProperty runs after the partner adjustment so the comparison with the old
                // _daySleepCountMin above still sees the previous value.
                SetProperty(ref _daySleepCountMin, value);

                Preview = new SleepNormItemViewModel(GetSleepNorm(), _currentAge, null);
            }
        }

        /// <summary>
        /// Mirror of DaySleepCountMin: a max of 0 zeroes the min, and moving the max from 0 to 1
        /// sets the min to 1.
        /// </summary>
        public int DaySleepCountMax
        {
            get => _daySleepCountMax;
            set
            {
                if (value == 0)
                {
                    _daySleepCountMin = 0;
                    OnPropertyChanged(nameof(DaySleepCountMin));
                }
                else if (value == 1 && _daySleepCountMax == 0)
                {
                    _daySleepCountMin = 1;
                    OnPropertyChanged(nameof(DaySleepCountMin));
                }

                SetProperty(ref _daySleepCountMax, value);

                Preview = new SleepNormItemViewModel(GetSleepNorm(), _currentAge, null);
            }
        }

        /// <summary>
        /// Returns true when no other stored norm has exactly this month range, or when the user
        /// picks Update on the warning. In that case newNorm takes the matching norm's Id, so
        /// AddOrUpdate will write over that norm rather than add a second one.
        /// </summary>
        private async Task<bool> CheckForEquals(SleepNormDb newNorm, IEnumerable<SleepNormDb> allNorms)
        {
            var isValid = false;
            // The norm being edited is left out by its Id, so resaving a norm with unchanged
            // months does not match itself.
            var similarNorm = allNorms.FirstOrDefault(x => x.Id != _innerItem.Id && x.MonthMin == MonthMin && x.MonthMax == MonthMax);

            if (similarNorm != null)
            {
                var isUpdate = await DisplayAlert(
                    LocalizedResources.Warning,
                    string.Format(LocalizedResources.Norms_Editor_Error_Equals, StringHelper.GetMonthInterval(MonthMin, MonthMax)),
                    LocalizedResources.Update, LocalizedResources.DealNothing);

                if (isUpdate)
                {
                    isValid = true;
                    newNorm.Id = similarNorm.Id;
                }
            }
            else
            {
                isValid = true;
            }

            return isValid;
        }

        /// <summary>
        /// Rejects the save when any other norm's month range intersects this one according to the
        /// four-argument IsIntersected, leaving out both the norm being edited and the one chosen
        /// for overwriting. Only the first conflict is named in the error.
        /// </summary>
        private async Task<bool> CheckForIntersection(SleepNormDb newNorm, IEnumerable<SleepNormDb> allNorms)
        {
            var isValid = false;
            var intersectedNorms = allNorms
                .Where(x => x.Id != _innerItem.Id && x.Id != newNorm.Id && IntHelper.IsIntersected(x.MonthMin, x.MonthMax, MonthMin, MonthMax)).ToArray();

            if (intersectedNorms.Any())
            {
                var firstIntersectedNorm = intersectedNorms.First();
                await PopupHelper.ShowErrorAsync(string.Format(
                        LocalizedResources.SleepNormsEditor_Error_Intersection,
                        StringHelper.GetMonthInterval(firstIntersectedNorm.MonthMin, firstIntersectedNorm.MonthMax)));
            }
            else
            {
                isValid = true;
            }

            return isValid;
        }

        /// <summary>
        /// Shows an error when another norm starts at the same MonthMin; the norm being edited is
        /// excluded by Id.
        /// </summary>
        private async Task<bool> ValidationByMinMonth(IEnumerable<SleepNormDb> allNorms)
        {
            var isValid = false;
            var identicalMinMonthNorm = allNorms
                .FirstOrDefault(x => x.Id != _innerItem.Id && x.MonthMin == MonthMin);

            if (identicalMinMonthNorm != null)
            {
                await PopupHelper.ShowErrorAsync(
                    $"У вас есть норма, которая начинается с возраста '{StringHelper.GetAgeNominativeString(MonthMin)}'");
            }
            else
            {
                isValid = true;
            }

            return isValid;
        }

        /// <summary>
        /// Same check as ValidationByMinMonth, but compares MonthMax, the month at which a norm
        /// ends.
        /// </summary>
        private async Task<bool> ValidationByMaxMonth(IEnumerable<SleepNormDb> allNorms)
        {
            var isValid = false;
            var identicalMaxMonthNorm = allNorms
                .FirstOrDefault(x => x.Id != _innerItem.Id && x.MonthMax == MonthMax);

            if (identicalMaxMonthNorm != null)
            {
                await PopupHelper.ShowErrorAsync(
                    $"У вас есть норма, которая оканчивается в возрасте '{StringHelper.GetAgeNominativeString(MonthMax)}'");
            }
            else
            {
                isValid = true;
            }

            return isValid;
        }

        /// <summary>
        /// Builds a new SleepNormDb from the current property values with _innerItem's Id; it feeds
        /// both Preview and the save. A pair is written only when both bounds are above zero,
        /// otherwise those fields keep the values the new object was created with.
        /// </summary>
        private SleepNormDb GetSleepNorm()
        {
            var norm = new SleepNormDb { MonthMin = MonthMin, MonthMax = MonthMax, Id = _innerItem.Id };

            if (NightTimeMin.IsGreatThanZero() && NightTimeMax.IsGreatThanZero())
            {
                // Durations are stored as whole minutes, and the casts drop seconds. A bound under
                // one minute, such as 00:00:30, truncates to 0 even though it passed the
                // above-zero check, so the next two lines replace it with the other bound.
                var nightSleepDurationMin = (int)NightTimeMin.TotalMinutes;
                var nightSleepDurationMax = (int)NightTimeMax.TotalMinutes;
                if (nightSleepDurationMin == 0) nightSleepDurationMin = nightSleepDurationMax;
                if (nightSleepDurationMax == 0) nightSleepDurationMax = nightSleepDurationMin;
                norm.NightSleepDurationMin = nightSleepDurationMin;
                norm.NightSleepDurationMax = nightSleepDurationMax;
            }

            if (DayTimeMin.IsGreatThanZero() && DayTimeMax.IsGreatThanZero())
            {
                var daySleepDurationMin = (int)DayTimeMin.TotalMinutes;
                var daySleepDurationMax = (int)DayTimeMax.TotalMinutes;
                if (daySleepDurationMin == 0) daySleepDurationMin = daySleepDurationMax;
                if (daySleepDurationMax == 0) daySleepDurationMax = daySleepDurationMin;
                norm.DaySleepDurationMin = daySleepDurationMin;
                norm.DaySleepDurationMax = daySleepDurationMax;
            }

            // Counts are stored only when both are non-zero; thanks to the setters' syncing rules,
            // a pair with one side at 0 is usually cleared as a whole.
            if (DaySleepCountMin != 0 && DaySleepCountMax != 0)
            {
                norm.DaySleepCountMin = DaySleepCountMin;
                norm.DaySleepCountMax = DaySleepCountMax;
            }

            if (WakeTimeMin.IsGreatThanZero() && WakeTimeMax.IsGreatThanZero())
            {
                var wakeDurationMin = (int)WakeTimeMin.TotalMinutes;
                var wakeDurationMax = (int)WakeTimeMax.TotalMinutes;
                if (wakeDurationMin == 0) wakeDurationMin = wakeDurationMax;
                if (wakeDurationMax == 0) wakeDurationMax = wakeDurationMin;
                norm.WakeDurationMin = wakeDurationMin;
                norm.WakeDurationMax = wakeDurationMax;
            }

            return norm;
        }
    }
}
