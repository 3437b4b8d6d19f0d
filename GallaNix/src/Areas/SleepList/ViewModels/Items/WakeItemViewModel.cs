/*
 * View model for the awake gap between two sleeps in the list. Its start and optional end are set
 * once in the constructor and never change. Duration and its text are derived from those times.
 * The owner sets the placement flags, night flag, presentation date, time state and tap command.
 */
using System;
using System.Diagnostics;
using GallaNix.Areas.SleepList.Models;
using GallaNix.Resources;
using System.Windows.Input;
using GallaNix.Infrastructure.Helpers;
using Xamarin.Core.Extensions;
using Xamarin.Core.Helpers;
using Xamarin.Core.Interfaces;
using Xamarin.Core.Models;
using Xamarin.Forms;
using XamarinForms.Core.Helpers;
using GallaNix.Models.Enums;

namespace GallaNix.Areas.SleepList.ViewModels.Items
{
    [DebuggerDisplay("{StartTime} - {EndTime}")]
    public sealed class WakeItemViewModel : NotifyObject, IWake
    {
        private bool _isFirst;
        public bool IsFirst
        {
            get => _isFirst;
            set => SetProperty(ref _isFirst, value);
        }
        
        private bool _isLast;
        public bool IsLast
        {
            get => _isLast;
            set => SetProperty(ref _isLast, value);
        }

        public int Id { get; }

        public DateTime StartTime { get; }
        public DateTime? EndTime { get; }

        public DateTime PresentationDate { get; set; }

        public bool IsNight { get; set; }

        public TimeSpan Duration => TimeSpanHelper.GetDuration(StartTime, EndTime);

        public FormattedString DurationFormattedString
        {
            get
            {
                FormattedString result = new FormattedString();
                // DeviceHelper.OnPlatform picks 15 or 14 depending on platform, and that one size
                // is used for the label and the numbers alike.
                int fontSize = DeviceHelper.OnPlatform(15, 14);

                result.Spans.Add(new Span { FontSize = fontSize, Text = $"{LocalizedResources.Wake}: " });
                // A zero or negative duration skips the hours-and-minutes spans and shows the
                // less-than-a-minute text after the "Wake:" label.
                if (Duration.IsGreatThanZero())
                {
                    result.Spans.AddRange(StringHelper.GetHoursAndMinutesFormattedString(Duration, fontSize, fontSize));
                }
                else
                {
                    Span span = new Span { FontSize = fontSize, Text = LocalizedResources.Common_Duration_LessMinute };
                    result.Spans.Add(span);
                }

                return result;
            }
        }
        
        public string ShortDurationString => StringHelper.GetDurationString(Duration);

        public SleepState TimeState { get; set; }
        
        /// <summary>
        /// Follows TimeState, which raises no change notification.
        /// </summary>
        public bool IsYesterday => TimeState == SleepState.Past;

        public ICommand TapCommand { get; set; }

        public WakeItemViewModel(DateTime startDate, DateTime? endDate)
        {
            StartTime = startDate;
            EndTime = endDate;
        }
    }
}
