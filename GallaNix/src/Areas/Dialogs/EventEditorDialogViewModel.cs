/*
 * View model for a popup that creates or edits a timed event inside a sleep record. The host calls
 * InitSleepBounds to set the allowed date and time window and InitEvent to load the item. Date and
 * Time edits are then clamped to that window, and three mutually exclusive flags choose the event
 * type. On save, a fresh SleepFoodDb is built from the form and its type is remembered in
 * AppSettings. The result is published through EventAggregator under a new-item or edit-item key,
 * depending on whether a presentation id was given, and the popups are closed.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using GallaNix.Areas.SleepEditor.Models;
using GallaNix.DAL.Models.Events;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Infrastructure.Settings;
using GallaNix.Resources;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using XamarinForms.Core.Helpers;
using XamarinForms.Core.ViewModels;

namespace GallaNix.Areas.Dialogs
{
    public sealed class EventEditorDialogViewModel : PopupViewModelBase
    {
        public SleepFoodDb _originalItem = new SleepFoodDb();
        /// <summary>
        /// Defaults to the current moment until InitSleepBounds runs, and serves as the lower bound
        /// for both date and time.
        /// </summary>
        private DateTime _sleepStart = DateTime.Now;

        /// <summary>
        /// Null or empty means the dialog adds a new event; otherwise it edits one, which picks
        /// both the button text and the message key.
        /// </summary>
        private string _presentationId;
        public int SleepId;
        /// <summary>
        /// Null while the sleep has no end, in which case the bounds fall back to today and the
        /// current clock time.
        /// </summary>
        private DateTime? _sleepEnd;

        #region Init controls

        /// <summary>
        /// Инициализация границ сна
        /// </summary>
        internal void InitSleepBounds(DateTime sleepStart, DateTime? sleepEnd)
        {
            _sleepStart = sleepStart;
            _sleepEnd = sleepEnd;

            OnPropertyChanged(nameof(MinimumTime));
            OnPropertyChanged(nameof(MaximumTime));

            OnPropertyChanged(nameof(MinimumDate));
            OnPropertyChanged(nameof(MaximumDate));
        }

        /// <summary>
        /// Call InitSleepBounds first, because the Date setter clamps the loaded Time against
        /// whatever bounds are current. Time is assigned before Date so that this clamp acts on the
        /// item's own time.
        /// </summary>
        internal void InitEvent(int sleepId, SleepFoodDb item, string presentationId)
        {
            SleepId = sleepId;
            _presentationId = presentationId;

            _originalItem = item;

            Time = item.StartDate.TimeOfDay;
            Date = item.StartDate.Date;

            Comment = item.Comment;

            // A new item (Id 0) always takes the last used type, while an existing item keeps its
            // own Type and falls back to the last used one when Type is null. Values 0 and 1
            // select sleep break and feeding, and any other value, such as 2, selects custom.
            var type = item.Id == 0 ? AppSettings.LastSelectedEventType : item.Type ?? AppSettings.LastSelectedEventType;
            switch (type)
            {
                case 0:
                    IsSleepBreak = true;
                    break;
                case 1:
                    IsFeeding = true;
                    break;
                default:
                    IsCustom = true;
                    break;
            }

            OnPropertyChanged(nameof(DefaultDateAndTime));

            OnPropertyChanged(nameof(ButtonText));
        }

        #endregion

        #region Commands

        /// <summary>
        /// Each read of this property creates a new AsyncCommand.
        /// </summary>
        public ICommand SaveCommand => new AsyncCommand(OnSave);

        private async Task OnSave()
        {
            // Only Id and SleepId carry over from the original item; everything else comes from
            // the form.
            var newItem = new SleepFoodDb {Id = _originalItem.Id};

            // Seconds are dropped, so a time of 10:15:42 is saved as 10:15:00.
            newItem.StartDate = new DateTime(Date.Year, Date.Month, Date.Day, Time.Hours, Time.Minutes, 0);
            newItem.Comment = Comment;
            newItem.SleepId = _originalItem.SleepId;

            if (IsSleepBreak)
            {
                newItem.Type = 0;
            }
            else if (IsFeeding)
            {
                newItem.Type = 1;
            }
            else
            {
                newItem.Type = 2;
            }

            // Every branch above sets Type, so reading .Value is safe here, and the value becomes
            // the default for the next new event.
            AppSettings.LastSelectedEventType = newItem.Type.Value;

            var eventDialogResult = new EventDialogResult
            {
                PresentationId = _presentationId,
                Item = newItem
            };

            // The same null-or-empty test as ButtonText, so an Add dialog sends the new-item key
            // and an Edit dialog sends the edit key.
            if (string.IsNullOrEmpty(_presentationId))
            {
                EventAggregator.Current.SendMessage(EventAggregatorKeys.SleepEditorFoodNewItem, eventDialogResult);
            }
            else
            {
                EventAggregator.Current.SendMessage(EventAggregatorKeys.SleepEditorFoodEditItem, eventDialogResult);
            }

            IsConfirmed = true;
            await PopupHelper.ClosePopupsAsync();
        }

        #endregion


        #region Properties

        public TimeSpan Time
        {
            get => _time;
            set
            {
                SetProperty(ref _time, value);

                // TimeText is derived from Time, so its change is raised by hand.
                OnPropertyChanged(nameof(TimeText));
            }
        }

        private TimeSpan _time;

        [DefaultValue("--")]
        public FormattedString TimeText => StringHelper.GetPrimaryFormattedTime(Time);

        public TimeSpan MinimumTime
        {
            get
            {
                // On the sleep's start day the earliest time is the start time, for example 21:30.
                // On any later day it is midnight.
                if (Date.Date == _sleepStart.Date)
                {
                    return _sleepStart.TimeOfDay;
                }

                return TimeSpan.Zero;
            }
        }

        public TimeSpan MaximumTime
        {
            get
            {
                // With an end set, the end's day is capped at the end's hour and minute, for
                // example 06:45, and other days at 23:59. Without an end, the start day allows up
                // to 23:59 and later days allow up to the current time.
                if (_sleepEnd.HasValue)
                {
                    if (_sleepEnd.Value.Date == Date.Date)
                    {
                        return new TimeSpan(_sleepEnd.Value.Hour, _sleepEnd.Value.Minute, 0);
                    }

                    return new TimeSpan(23, 59, 0);
                }

                if (_sleepStart.Date == Date.Date)
                {
                    return new TimeSpan(23, 59, 0);
                }

                return DateTime.Now.TimeOfDay;
            }
        }

        public DateTime Date
        {
            get => _date;
            set
            {
                SetProperty(ref _date, value);
                // The time bounds depend on Date, so they are re-announced before Time is pulled
                // into range. The early return skips the upper check once Time has been raised to
                // the minimum.
                OnPropertyChanged(nameof(MinimumTime));
                OnPropertyChanged(nameof(MaximumTime));

                OnPropertyChanged(nameof(DateText));

                if (Time < MinimumTime)
                {
                    Time = MinimumTime;
                    return;
                }

                if (Time > MaximumTime)
                {
                    Time = MaximumTime;
                }
            }
        }

        private DateTime _date;

        [DefaultValue("--")]
        public FormattedString DateText => StringHelper.GetPrimaryFormattedDate(Date, "dd MMM");

        public DateTime MinimumDate => _sleepStart;


        /// <summary>
        /// With no end, dates can run up to today.
        /// </summary>
        public DateTime MaximumDate => _sleepEnd ?? DateTime.Today;

        /// <summary>
        /// Returns the loaded item's original start time, which InitEvent re-announces after
        /// loading.
        /// </summary>
        public DateTime DefaultDateAndTime => _originalItem.StartDate;


        /// <summary>
        /// Комментарий к записи сна
        /// </summary>
        public string Comment
        {
            get => _comment;
            set => SetProperty(ref _comment, value);
        }

        private string _comment;

        /// <summary>
        /// Текст на кнопке подтвреждения (создание или редактирвоание)
        /// </summary>
        public string ButtonText => string.IsNullOrEmpty(_presentationId) ? LocalizedResources.Add_Verb : LocalizedResources.Edit_Verb;

        /// <summary>
        /// Признак прерывания сна
        /// </summary>
        public bool IsSleepBreak
        {
            get => _isSleepBreak;
            set
            {

                // Setting true clears the other two flags through their fields, avoiding their
                // setters, and raises their change notices so bound controls act like radio
                // buttons. Setting false clears nothing, so all three flags can end up false, and
                // Type and OnSave then treat that as custom (2).
                SetProperty(ref _isSleepBreak, value);

                if (value)
                {
                    _isFeeding = false;
                    OnPropertyChanged(nameof(IsFeeding));

                    _isCustom = false;
                    OnPropertyChanged(nameof(IsCustom));
                }
            }
        }

        private bool _isSleepBreak;

        /// <summary>
        /// Признак кормления
        /// </summary>
        public bool IsFeeding
        {
            get => _isFeeding;
            set
            {
                SetProperty(ref _isFeeding, value);

                if (value)
                {
                    _isSleepBreak = false;
                    OnPropertyChanged(nameof(IsSleepBreak));

                    _isCustom = false;
                    OnPropertyChanged(nameof(IsCustom));
                }
            }
        }

        private bool _isFeeding;

        /// <summary>
        /// Признак свободного события
        /// </summary>
        public bool IsCustom
        {
            get => _isCustom;
            set
            {
                SetProperty(ref _isCustom, value);
                if (value)
                {
                    _isSleepBreak = false;
                    OnPropertyChanged(nameof(IsSleepBreak));

                    _isFeeding = false;
                    OnPropertyChanged(nameof(IsFeeding));
                }
            }
        }

        private bool _isCustom;

        /// <summary>
        /// Checks the flags in the same order as OnSave, so both report the same type when more
        /// than one flag is somehow true.
        /// </summary>
        public int Type
        {
            get
            {
                if (IsSleepBreak)
                {
                    return 0;
                }

                if (IsFeeding)
                {
                    return 1;
                }

                return 2;
            }
        }

        #endregion
    }
}
