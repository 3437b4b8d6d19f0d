/*
 * Runs the backup screen. It has a local/cloud segment switch, and its commands build a backup,
 * either through the backup service's Save or by reading a .txt file the user picks. For the
 * cloud, JSON is sent as a message on BackupDataKey, and a chosen item's Index is sent on
 * RestoreDataKey. For sharing, the JSON is written to a cache file and handed to the share sheet.
 * On iOS the view model also receives cloud document arrays and hide-animation signals through the
 * event aggregator, and only those messages fill Documents. Each command returns early while
 * InputTransparent is set and calls ShowAnimation before it starts work.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows.Input;
using GallaNix.Areas.Backup.Models;
using GallaNix.Areas.Backup.ViewModels.Items;
using GallaNix.Infrastructure;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Infrastructure.Services;
using GallaNix.Infrastructure.Settings;
using GallaNix.Resources;
using GallaNix.Models;
using Plugin.InAppBilling;
using Xamarin.Core.Helpers;
using Xamarin.Core.Infrastructure.Container;
using Xamarin.Essentials;
using Xamarin.Forms;
using XamarinForms.Core.Controls;
using XamarinForms.Core.Helpers;
using XamarinForms.Core.ViewModels;
using Xamarin.CommunityToolkit.ObjectModel;
using System.Text.Json.Serialization;

namespace GallaNix.Areas.Backup.ViewModels
{
    public sealed class BackupViewModel : ViewModelBase
    {
        private readonly IBackupService _backupService;
        private readonly ICacheService _cacheService;

        private int _selectedSegment;
        private ObservableCollection<BackupCloudItemViewModel> _items;

        public override Task OnAppearingAsync(IDictionary<string, object> navigationParameters)
        {
            // On iOS, each appearance sends UpdateBackupListKey; LoadBackupList handles any
            // BackupCloudItemViewModel array sent on RestoreDataKey.
            DeviceHelper.OniOs(() => EventAggregator.Current.SendMessage(EventAggregatorKeys.UpdateBackupListKey));

            // The setter always raises IsBackupVisible and IsCloudVisible as well, so this resets
            // the view to the local segment.
            SelectedSegment = 0;

            return base.OnAppearingAsync(navigationParameters);
        }

        // constructor
        public BackupViewModel()
        {
            _backupService = FastContainer.Resolve<IBackupService>();
            _cacheService = FastContainer.Resolve<ICacheService>();

            Segments = new ObservableCollection<SegmentedControlOption>
            {
                new SegmentedControlOption(LocalizedResources.Backup_SegmentLocal),
                new SegmentedControlOption(LocalizedResources.Backup_SegmentCloud)
            };

            
            // The subscriptions exist only on iOS, so on other platforms Documents is never
            // assigned and stays null.
            if (Device.RuntimePlatform == Device.iOS)
            {
                EventAggregator.Current.Subscribe<BackupCloudItemViewModel[]>(
                    EventAggregatorKeys.RestoreDataKey,
                    LoadBackupList);

                EventAggregator.Current.Subscribe(
                    EventAggregatorKeys.CloudOperationHideAnimationKey,
                    OnHideAnimation);
            }
        }

        /// <summary>
        /// Each get creates a new AsyncCommand, so every list item gets its own instance.
        /// </summary>
        private ICommand SelectCloudBackupCommand =>
            new AsyncCommand<BackupCloudItemViewModel>(OnSelectCloudBackup);

        public ICommand SaveToCloudCommand => 
            new AsyncCommand(OnSaveToCloud);

        public ICommand ShareBackupCommand => 
            new AsyncCommand(OnShareBackup);

        public ICommand LoadFromFileCommand =>
            new AsyncCommand(OnLoadFromFile);

        private async Task OnSelectCloudBackup(BackupCloudItemViewModel item)
        {
            if (item == null)
                return;

            if (InputTransparent)
                return;

			// Nothing is sent unless the user accepts the warning dialog.
			if (!await DisplayAlert(LocalizedResources.Warning, LocalizedResources.Backup_Load_Warning, LocalizedResources.Common_Continue, LocalizedResources.Cancel))
				return;

			ShowAnimation();

            // The animation started above is not stopped here; it stays on until a
            // CloudOperationHideAnimationKey message reaches OnHideAnimation.
            EventAggregator.Current.SendMessage(
                EventAggregatorKeys.RestoreDataKey,
                item.Index);
        }

        private async Task OnSaveToCloud()
        {
            if (InputTransparent)
                return;

            ShowAnimation();

            var json = default(string);
            try
            {
                // Save and serialization run on a thread-pool thread; any exception is logged and
                // leaves json null.
                json = await Task.Run(() =>
                {
                    var backup = _backupService.Save();
                    return JsonSerializer.Serialize(backup);
                });
            }
            catch (Exception e)
            {
                Crashlytics.TrackError(e);
            }

            
            // On success the animation keeps running until the hide message arrives; only the
            // failure path stops it here, after the error popup.
            if (json != null)
                EventAggregator.Current.SendMessage(EventAggregatorKeys.BackupDataKey, json);
            else
            {
                await PopupHelper.ShowErrorAsync(LocalizedResources.Backup_Error_CreateBackup);
                ShowAnimation(false);
            }
        }

        private async Task OnShareBackup()
        {
            if (InputTransparent)
                return;

            ShowAnimation();

            try
            {
                // Only Save runs off the calling context; serialization, the file write and
                // sharing follow after the await.
                var backup = await Task.Run(() =>
                {
                    return _backupService.Save();
                });

                if (backup != null)
                {
                    var json = JsonSerializer.Serialize(backup);

                    // If the JSON is empty, no file is written and no error is shown; the
                    // animation still stops at the end.
                    if (!string.IsNullOrEmpty(json))
                    {
                        // The name uses UTC with a 12-hour hh field, so 14:05 UTC gives a name
                        // ending in _02_05.txt.
                        var fileName = $"{LocalizedResources.Common_AppTitleShort}_{DateTime.UtcNow:yyyy_MM_dd_hh_mm}.txt";

                        var file = Path.Combine(FileSystem.CacheDirectory, fileName);

                        await File.WriteAllTextAsync(file, json);

                        await Share.RequestAsync(new ShareFileRequest
                        {
                            Title = LocalizedResources.Common_AppTitle,
                            File = new ShareFile(file)
                        });
                    }
                }
                else
                {
                    await PopupHelper.ShowErrorAsync(LocalizedResources.Backup_Error_CreateBackup);
                }
            }
            catch (Exception e)
            {
                Crashlytics.TrackError(e);
            }

            // This runs after success, an error popup or a caught exception alike, because the
            // catch handles every exception.
            ShowAnimation(false);
        }

        private async Task OnLoadFromFile()
        {
            if (InputTransparent)
                return;

            ShowAnimation();

            try
            {
                var result = await FilePicker.PickAsync();

                if (result != null)
                {
                    var extension = Path.GetExtension(result.FileName);

                    // The check is a case-sensitive substring test, so ".txt" passes and ".TXT"
                    // fails.
                    if (extension == null || !extension.Contains("txt"))
                    {
                        await PopupHelper.ShowErrorAsync(LocalizedResources.Backup_Error_LoadCopyExtension);
                    }
                    else
                    {
                        // await using disposes the stream at the end of this else block, after
                        // LoadFromJsonAsync has finished.
                        await using var fileStream = await result.OpenReadAsync();
                        var json = await FileHelper.ReadFileAsync(fileStream);
                        await _backupService.LoadFromJsonAsync(json);
                    }
                }
            }
            catch (Exception e)
            {
                // Errors from picking, reading or loading are logged only; the user sees no popup.
                Crashlytics.TrackError(e);
            }

            ShowAnimation(false);
        }

        public ObservableCollection<SegmentedControlOption> Segments { get; }

        public int SelectedSegment
        {
            get => _selectedSegment;
            set
            {
                SetProperty(ref _selectedSegment, value);
                OnPropertyChanged(nameof(IsBackupVisible));
                OnPropertyChanged(nameof(IsCloudVisible));
            }
        }

        public ObservableCollection<BackupCloudItemViewModel> Documents
        {
            get => _items;
            private set => SetProperty(ref _items, value);
        }


        public bool IsBackupVisible => SelectedSegment == 0;

        public bool IsCloudVisible => SelectedSegment == 1;

        public bool HasICloud => App.IosConfig.HasICloud;

        public bool IsAutoBackupEnabled
        {
            // There is no backing field; the value is read from and written to BackupSettings, so
            // the change is raised by hand.
            get => BackupSettings.IsAutoBackupEnabled;
            set
            {
                BackupSettings.IsAutoBackupEnabled = value;
                OnPropertyChanged(nameof(IsAutoBackupEnabled));
            }
        }

        private void LoadBackupList(BackupCloudItemViewModel[] documents)
        {
            // The list is built and assigned on the main thread, whatever thread sent the message.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                var list = new List<BackupCloudItemViewModel>();

                // A null or empty array gives an empty collection, not null.
                if (documents?.Any() == true)
                {
                    // Newest first: an item created at 11:00 is listed before one created at
                    // 09:00.
                    foreach (var backup in documents.OrderByDescending(x => x.CreationDate))
                    {                        
                        backup.Command = SelectCloudBackupCommand;
                        list.Add(backup);
                    }
                }

                // Called after sorting, so the first and last flags match display order.
                UiListHelper.SetFirstAndLast(list);

                // A new collection replaces the old one, raising a single Documents change.
                Documents = new ObservableCollection<BackupCloudItemViewModel>(list);
            });
        }


        private void OnHideAnimation()
        {
            // The hide message can arrive from any thread, so the animation is stopped on the main
            // thread.
            MainThread.BeginInvokeOnMainThread(() => { ShowAnimation(false); });
        }
    }
}
