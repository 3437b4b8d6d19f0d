using System;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using GallaNix.Areas.Backup.Models;
using GallaNix.Areas.SleepList.Views;
using GallaNix.Areas.SleepStats.Views;
using GallaNix.Areas.Additional.Views;
using GallaNix.DAL.Models.Children;
using GallaNix.DAL.Models.Events;
using GallaNix.DAL.Models.Norms;
using GallaNix.DAL.Models.Sleeps;
using GallaNix.DAL.Models.Stats;
using GallaNix.DAL.Repositories;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Infrastructure.Settings;
using GallaNix.Models.Enums;
using Xamarin.Essentials;
using XamarinForms.Core.Infrastructure.Navigation;
using Xamarin.Forms;
using GallaNix.Resources;
using Xamarin.Core.Infrastructure.Container;
using Xamarin.Core.Interfaces;
using Application = Xamarin.Forms.Application;

namespace GallaNix.Infrastructure.Services
{
    /// <inheritdoc cref="IBackupService" />
    public sealed class BackupService : IBackupService
    {
        private readonly ISleepRepository _sleepRepository;
        private readonly IEventsRepository _eventsRepository;
        private readonly IChildRepository _childRepository;
        private readonly ISleepPlaceRepository _placeRepository;
        private readonly ISleepTagRepository _tagRepository;
        private readonly ISleepRelationsRepository _tagRelationsRepository;
        private readonly ISleepNormRepository _normRepository;
        private readonly ISleepListSettingsRepository _sleepListSettingsRepository;
        private readonly IShortReviewSettingsRepository _shortReviewSettingsRepository;
        private readonly ICacheService _cacheService;

        public BackupService(ISleepRepository sleepRepository, IEventsRepository eventsRepository,
            IChildRepository childRepository, ISleepPlaceRepository sleepPlaceRepository,
            ISleepTagRepository tagRepository, ISleepRelationsRepository tagRelationsRepository,
            ISleepNormRepository normRepository, ISleepListSettingsRepository sleepListSettingsRepository,
            IShortReviewSettingsRepository shortReviewSettingsRepository, ICacheService cacheService)
        {
            _sleepRepository = sleepRepository;
            _eventsRepository = eventsRepository;
            _childRepository = childRepository;
            _placeRepository = sleepPlaceRepository;
            _tagRepository = tagRepository;
            _tagRelationsRepository = tagRelationsRepository;
            _normRepository = normRepository;
            _sleepListSettingsRepository = sleepListSettingsRepository;
            _shortReviewSettingsRepository = shortReviewSettingsRepository;
            _cacheService = cacheService;
        }

        /// <inheritdoc />
        public BackupModel Save()
        {
            // BackupDate is local time. All repositories are read in full, with no filtering by
            // child.
            BackupModel copy = new BackupModel
            {
                BackupDate = DateTime.Now,
                ShowTags = AppSettings.ShowTags,
                ShowNumberOfFeeding = AppSettings.ShowSleepEvents,
                LastSelectedComparerScreen = AppSettings.LastSelectedComparerScreen,
                NightSleepBottomBound = AppSettings.NightSleepBottomBound,
                NightSleepTopBound = AppSettings.NightSleepTopBound,
                CurrentTheme = (int) AppSettings.CurrentTheme,
                DarkModeStart = AppSettings.DarkModeStart,
                DarkModeEnd = AppSettings.DarkModeEnd,
                IsAutoBackupEnabled = BackupSettings.IsAutoBackupEnabled,
                ShowSleepIndicators = SleepListStatsSettings.ShowSleepIndicators,
                ShowGreatNormIndicators = SleepListStatsSettings.ShowGreatNormIndicators,
                ShowStatsAsTiles = SleepListStatsSettings.ShowStatsAsTiles,
                IsWeekStatsVisible = SleepTableStatsSettings.IsWeekStatsVisible,
                ShowSleepIndicatorsOnStats = SleepTableStatsSettings.ShowSleepIndicatorsOnStats,
                Sleeps = _sleepRepository.GetAll(),
                Foods = _eventsRepository.GetAll(),
                Children = _childRepository.GetAll(),
                Places = _placeRepository.GetAll(),
                Tags = _tagRepository.GetAll(),
                TagRelations = _tagRelationsRepository.GetAll(),
                Norms = _normRepository.GetAll(),
                ShortReviewSettings = _shortReviewSettingsRepository.GetAll(),
                SleepListSettings = _sleepListSettingsRepository.GetAll()
            };
            return copy;
        }

        /// <inheritdoc />
        public async Task<bool> LoadFromJsonAsync(string json)
        {
            bool result = false;
            try
            {
                // Deserialization runs off the UI thread. Malformed JSON throws and ends in the
                // catch block with result false. A literal "null" payload yields null and shows
                // the empty-copy error.
                BackupModel backup = await Task.Run(() => JsonSerializer.Deserialize<BackupModel>(json));
                if (backup == null)
                {
                    await PopupHelper.ShowErrorAsync(LocalizedResources.Backup_Error_EmptyCopy);
                }
                else
                {
                    // For example "05 March" in the current culture, followed by a newline and the
                    // localized "Proceed?". Only the day and month of BackupDate are shown.
                    string message =
                        string.Format(LocalizedResources.Backup_LoadCopyConfirmation,
                            backup.BackupDate.ToString("dd MMMM")) + Environment.NewLine +
                        LocalizedResources.Common_Proceed + "?";
                    // Requires Application.Current.MainPage to be set. Declining leaves the data
                    // untouched and still returns true.
                    if (await Application.Current.MainPage
                        .DisplayAlert(LocalizedResources.Warning, message, LocalizedResources.Yes,
                            LocalizedResources.No))
                    {
                        // Load swallows its own exceptions and returns false, so a failed restore
                        // reaches the error popup rather than the outer catch.
                        if (await Task.Run(() => Load(backup)))
                        {
                            // Flags these pages to reload their data the next time they are
                            // navigated to, since their view state reflects the replaced records.
                            NavigationHelper.AddNavigationParameterByPageType(typeof(SleepListPage),
                                "NeedRefreshData");
                            NavigationHelper.AddNavigationParameterByPageType(typeof(SleepStatsPage),
                                "NeedRefreshData");
                            NavigationHelper.AddNavigationParameterByPageType(typeof(MiscPage),
                                "NeedRefreshData");
                            // Cached norms and the selected child may point at ids that no longer
                            // exist after remapping, so they are cleared to force a fresh read.
                            _cacheService.Norms = null;
                            _cacheService.SelectedChild = null;
                            _cacheService.NormForCurrentAge = null;
                            await PopupHelper.ShowSuccessAsync(LocalizedResources.Backup_Success_LoadCopy);
                        }
                        else
                        {
                            await PopupHelper.ShowErrorAsync(LocalizedResources.Backup_Error_2);
                        }
                    }
                }

                // true means the flow finished without an exception, whether the user declined or
                // the restore failed. false is returned only when an exception escaped.
                result = true;
            }
            catch (Exception e)
            {
                FastContainer.Resolve<ICrashlytics>().TrackError(e);
            }

            return result;
        }

        /// <inheritdoc />
        public bool Load(BackupModel backup)
        {
            bool result = true;
            // The current data is snapshotted before anything is cleared, so the catch block can
            // rebuild it. Each Process step clears its table first, so a failure halfway leaves a
            // mix of new and cleared tables until the rollback runs.
            var oldchildren = _childRepository.GetAll();
            var oldsleeps = _sleepRepository.GetAll();
            var oldevents = _eventsRepository.GetAll();
            var oldplaces = _placeRepository.GetAll();
            var oldtags = _tagRepository.GetAll();
            var oldtagrelations = _tagRelationsRepository.GetAll();
            var oldnorms = _normRepository.GetAll();
            var oldslsettings = _sleepListSettingsRepository.GetAll();
            var oldssrsettings = _shortReviewSettingsRepository.GetAll();
            try
            {
                ProcessData(backup.Places, backup.Children, backup.Tags, backup.Norms, backup.Sleeps, backup.Foods,
                    backup.TagRelations);
                _sleepListSettingsRepository.AddOrUpdate(backup.SleepListSettings);
                _shortReviewSettingsRepository.AddOrUpdate(backup.ShortReviewSettings);

                AppSettings.ShowTags = backup.ShowTags;
                AppSettings.ShowSleepEvents = backup.ShowNumberOfFeeding;
                AppSettings.LastSelectedComparerScreen = backup.LastSelectedComparerScreen;
                AppSettings.NightSleepBottomBound = backup.NightSleepBottomBound;
                AppSettings.NightSleepTopBound = backup.NightSleepTopBound;
                // Stored as int in the backup; it is cast back without range checking.
                AppSettings.CurrentTheme = (ThemeEnum) backup.CurrentTheme;
                AppSettings.DarkModeStart = backup.DarkModeStart;
                AppSettings.DarkModeEnd = backup.DarkModeEnd;
                // Load runs on a worker thread from LoadFromJsonAsync, so applying the theme is
                // posted to the main thread. It runs after CurrentTheme and the dark-mode bounds
                // are set, because it reads them.
                MainThread.BeginInvokeOnMainThread(App.InitTheme);
                BackupSettings.IsAutoBackupEnabled = backup.IsAutoBackupEnabled;
                SleepListStatsSettings.ShowSleepIndicators = backup.ShowSleepIndicators;
                SleepListStatsSettings.ShowGreatNormIndicators = backup.ShowGreatNormIndicators;
                SleepListStatsSettings.ShowStatsAsTiles = backup.ShowStatsAsTiles;
                SleepTableStatsSettings.IsWeekStatsVisible = backup.IsWeekStatsVisible;
                SleepTableStatsSettings.ShowSleepIndicatorsOnStats = backup.ShowSleepIndicatorsOnStats;
            }
            catch (Exception e)
            {
                result = false;
                FastContainer.Resolve<ICrashlytics>().TrackError(e);
                // The rollback rebuilds through the same ProcessData path, so the previous records
                // are re-added and remapped just like backup records. Settings already written to
                // AppSettings and the other settings classes before the failure are not reverted
                // here.
                ProcessData(oldplaces, oldchildren, oldtags, oldnorms, oldsleeps, oldevents, oldtagrelations);
                _shortReviewSettingsRepository.AddOrUpdate(oldssrsettings);
                _sleepListSettingsRepository.AddOrUpdate(oldslsettings);
            }


            return result;
        }

        #region Process methods

        /// <summary>
        /// Rebuilds every data table from the given arrays, assigning new ids. Null arrays just
        /// leave the table empty, except for places and children, which fall back to defaults.
        /// </summary>
        private void ProcessData(SleepPlaceDb[] places, ChildItemDb[] children, SleepTagDb[] tags, SleepNormDb[] norms,
            SleepItemDb[] sleeps, SleepFoodDb[] events, SleepToSleepTagRelationDb[] relations)
        {
            var placeMap = new System.Collections.Generic.Dictionary<int, int>();
            var childMap = new System.Collections.Generic.Dictionary<int, int>();
            var eventMap = new System.Collections.Generic.Dictionary<int, int>();
            var tagMap = new System.Collections.Generic.Dictionary<int, int>();

            // Order matters here. Places, children and tags are written first so their old-to-new
            // id maps are filled before sleeps are remapped. Sleeps go in before feedings and tag
            // relations because ProcessSleeps fills eventMap with old-to-new sleep ids, which
            // those two steps use to repoint their SleepId.
            ProcessPlaces(places, placeMap);
            ProcessChildren(children, childMap);
            ProcessTags(tags, tagMap);
            ProcessNorms(norms);
            // eventMap is passed as the sleep map; after this call it holds backup sleep id to
            // stored sleep id.
            ProcessSleeps(sleeps, eventMap, placeMap, childMap);
            ProcessEvents(events, eventMap, childMap);
            ProcessTagRelations(relations, eventMap, tagMap);
        }

        private void ProcessTagRelations(SleepToSleepTagRelationDb[] tagRelations,
            System.Collections.Generic.IReadOnlyDictionary<int, int> sleepMap,
            System.Collections.Generic.IReadOnlyDictionary<int, int> tagMap)
        {
            _tagRelationsRepository.Clear();
            if (tagRelations == null)
            {
                return;
            }

            foreach (var rel in tagRelations)
            {
                // Ids missing from a map are kept as they are, not dropped. A relation whose sleep
                // or tag was not restored is still added with its original id.
                if (sleepMap.ContainsKey(rel.SleepId))
                {
                    rel.SleepId = sleepMap[rel.SleepId];
                }

                if (tagMap.ContainsKey(rel.TagId))
                {
                    rel.TagId = tagMap[rel.TagId];
                }

                _tagRelationsRepository.Add(rel);
            }
        }

        private void ProcessNorms(SleepNormDb[] norms)
        {
            _normRepository.Clear();
            if (norms == null)
            {
                return;
            }

            // Norms reference nothing remapped here, so they are stored without an id map.
            foreach (var norm in norms)
            {
                norm.Id = 0;
                _normRepository.AddOrUpdate(norm);
            }
        }

        /// <summary>
        /// A duplicate tag id throws on tagMap.Add, aborting the Load.
        /// </summary>
        private void ProcessTags(SleepTagDb[] tags, System.Collections.Generic.IDictionary<int, int> tagMap)
        {
            _tagRepository.Clear();
            if (tags == null)
            {
                return;
            }

            foreach (var tag in tags)
            {
                var oldId = tag.Id;
                tag.Id = 0;
                _tagRepository.AddOrUpdate(tag);
                tagMap.Add(oldId, tag.Id);
            }

            // Each insert above shifts the stored Order of the tags before it; the backup's
            // Order is written back.
            foreach (var tag in tags)
            {
                _tagRepository.AddOrUpdate(tag);
            }
        }

        private void ProcessEvents(SleepFoodDb[] events, System.Collections.Generic.IReadOnlyDictionary<int, int> sleepMap,
            System.Collections.Generic.IReadOnlyDictionary<int, int> childrenMap)
        {
            _eventsRepository.Clear();
            if (events == null)
            {
                return;
            }

            foreach (var feeding in events)
            {
                if (sleepMap.ContainsKey(feeding.SleepId))
                {
                    feeding.SleepId = sleepMap[feeding.SleepId];
                }

                if (childrenMap.ContainsKey(feeding.ChildId))
                {
                    feeding.ChildId = childrenMap[feeding.ChildId];
                }

                feeding.Id = 0;
                _eventsRepository.AddOrUpdate(feeding);
            }
        }

        private void ProcessSleeps(SleepItemDb[] sleeps, System.Collections.Generic.IDictionary<int, int> sleepMap,
            System.Collections.Generic.IReadOnlyDictionary<int, int> placesMap,
            System.Collections.Generic.IReadOnlyDictionary<int, int> childrenMap)
        {
            _sleepRepository.Clear();
            if (sleeps == null)
            {
                return;
            }

            foreach (var sleep in sleeps)
            {
                if (sleep.Place.HasValue)
                {
                    // A sleep without a place stays null. An unmapped place id is kept unchanged.
                    if (placesMap.ContainsKey(sleep.Place.Value))
                    {
                        sleep.Place = placesMap[sleep.Place.Value];
                    }
                }

                if (childrenMap.ContainsKey(sleep.ChildId))
                {
                    sleep.ChildId = childrenMap[sleep.ChildId];
                }

                // Capture the backup id before AddOrUpdate, because it writes the stored id back
                // into the same object; the map pairs the two. A duplicate sleep id in the backup
                // makes Dictionary.Add throw, which aborts the whole Load and triggers the
                // rollback.
                var oldId = sleep.Id;
                sleep.Id = 0;
                _sleepRepository.AddOrUpdate(sleep);
                sleepMap.Add(oldId, sleep.Id);
            }
        }

        private void ProcessPlaces(SleepPlaceDb[] places, System.Collections.Generic.IDictionary<int, int> placeMap)
        {
            _placeRepository.Clear();
            if (places != null && places.Any())
            {
                foreach (var place in places)
                {
                    var oldId = place.Id;
                    // The old id is read before the call for the same reason as with sleeps. A
                    // duplicate place id throws on Add.
                    place.Id = 0;
                    _placeRepository.AddOrUpdate(place, false);
                    placeMap.Add(oldId, place.Id);
                }
            }
            else
            {
                // With no places in the backup, defaults are created and mapped to themselves.
                // Sleeps keep their place ids, which then resolve only if they match the default
                // ids.
                DbContextHelper.CreateDefaultSleepPlaces(_placeRepository.Context);
                foreach (var place in _placeRepository.GetAll())
                {
                    placeMap.Add(place.Id, place.Id);
                }
            }
        }

        private void ProcessChildren(ChildItemDb[] childrenFromBackup, System.Collections.Generic.IDictionary<int, int> childrenMap)
        {
            _childRepository.Clean();
            if (childrenFromBackup != null && childrenFromBackup.Any())
            {
                foreach (var child in childrenFromBackup)
                {
                    var oldId = child.Id;
                    child.Id = 0;
                    _childRepository.AddOrUpdate(child);
                    childrenMap.Add(oldId, child.Id);
                }
            }
            else
            {
                ChildItemDb child = new ChildItemDb
                {
                    Name = LocalizedResources.Child,
                    Birthday = DateTime.Today
                };
                _childRepository.AddOrUpdate(child);
                // With no children in the backup, a default child named from resources and born
                // today is created. Backup id 1 is mapped to it, so sleeps still carrying ChildId
                // 1 are moved onto this child. Other child ids pass through unchanged.
                childrenMap.Add(1, child.Id);
            }
        }

        #endregion
    }
}
