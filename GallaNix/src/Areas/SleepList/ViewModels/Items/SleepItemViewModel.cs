/*
 * Wraps one stored sleep record for display in the sleep list. It passes through the record's
 * times, comment, place and night flag, and derives duration text, time strings and an icon from
 * them. After construction the owner fills in the rest: TimeState, which drives the future and
 * past flags, plus the place header, food events and tags through the Init methods.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using GallaNix.Areas.SleepList.Models;
using GallaNix.DAL.Models.Events;
using GallaNix.DAL.Models.Sleeps;
using static GallaNix.Infrastructure.Controls.EventBlockControl;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Infrastructure.Settings;
using GallaNix.Models.Enums;
using GallaNix.Resources;
using Xamarin.Core.Extensions;
using Xamarin.Core.Helpers;
using Xamarin.Core.Interfaces;
using Xamarin.Core.Models;
using Xamarin.Forms;
using XamarinForms.Core.Builders;

namespace GallaNix.Areas.SleepList.ViewModels.Items
{
    [DebuggerDisplay("{StartTime} - {EndTime}")]
    public sealed class SleepItemViewModel : NotifyObject, ISleep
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

        public int Id => InnerItem.Id;

        public TimeSpan Duration => TimeSpanHelper.GetDuration(StartTime, EndTime);

        /// <summary>
        /// Rebuilt on every read. A future sleep shows a "Rest:" label and the time left until it
        /// starts; any other sleep shows its own duration in larger fonts.
        /// </summary>
        public FormattedString DurationFormattedString
        {
            get
            {
                FormattedString result = new FormattedString();
                if (IsFuture)
                {
                    result.Spans.Add(
				               new SpanBuilder($"{LocalizedResources.Rest}:")
					               .SetTextColor(Colors.SecondaryTextColorLight, Colors.SecondaryTextColorDark)
					               .SetFontSize(FontSizes.MicroFontSize)
					               .GetSpan()
			               );
                    
			               // Two line breaks at font size 2 leave a small gap between the label
			               // and the countdown, smaller than a full blank line.
			               result.Spans.Add(
				               new SpanBuilder(Environment.NewLine)
					               .SetFontSize(2)
					               .GetSpan()
			               );
			               
			               result.Spans.Add(
				               new SpanBuilder(Environment.NewLine)
					               .SetFontSize(2)
					               .GetSpan()
			               );
			               
                    // Measured from now to StartTime, so the value shrinks as the start approaches
                    // and only updates when the property is read again.
                    IList<Span> spans = StringHelper.GetHoursAndMinutesFormattedString(TimeSpanHelper.GetDuration(DateTime.Now, StartTime), FontSizes.BodyFontSize, FontSizes.MicroFontSize);
                    // If the helper returns no spans, the less-than-a-minute text fills the slot
                    // so it is never empty.
                    if (spans.Count > 0)
                    {
                        result.Spans.AddRange(spans);
                    }
                    else
                    {
                        result.Spans.Add(
                            new Span
                            {
                                FontSize = FontSizes.BodyFontSize,
                                Text = LocalizedResources.Common_Duration_LessMinute,
                                FontAttributes = FontAttributes.Bold
                            }
                        );
                    }
                }
                else
                {
                    // Same fallback as the future branch, but at header size.
                    result.Spans.AddRange(StringHelper.GetHoursAndMinutesFormattedString(Duration, FontSizes.HeaderFontSize, FontSizes.BodyFontSize));
                    if (result.Spans.Count == 0)
                    {
                        Span span = new Span
                        {
                            FontSize = FontSizes.HeaderFontSize,
                            Text = LocalizedResources.Common_Duration_LessMinute,
                            FontAttributes = FontAttributes.Bold
                        };

                        result.Spans.Add(span);
                    }
                }

                return result;
            }
        }

        public string ShortDurationString => StringHelper.GetDurationString(Duration);

        public SleepState TimeState { get; set; }

        public void InitSleepPlace(string sleepPlaceHeader)
        {
            PlaceHeader = sleepPlaceHeader;
        }

        /// <summary>
        /// Each food event gets the sleep's bounds as its parent range. For an open sleep the end
        /// is the current time, fixed at the moment InitFoods runs. A null list becomes an empty
        /// array.
        /// </summary>
        public void InitFoods(IEnumerable<SleepFoodDb> foods)
        {
            Events = foods?.Select(x => new PresentationEventModel(x.StartDate, x.Type, x.Comment)
                {
                    ParentStartDate = StartTime,
                    ParentEndDate = EndTime ?? DateTime.Now
                })
                .ToArray() ?? Array.Empty<PresentationEventModel>();
        }

        public void InitTags(SleepTagDb[] tags)
        {
            // Turning null into an empty array lets the share text builder enumerate Tags without
            // its own null check.
            Tags = tags ?? Array.Empty<SleepTagDb>();
        }
        
        public SleepItemViewModel(SleepItemDb sleep)
        {
            InnerItem = sleep;
        }

        public SleepItemDb InnerItem { get; }

        public DateTime StartTime => InnerItem.StartTime;
        public DateTime? EndTime => InnerItem.EndTime;

        public string Comment => InnerItem.Comment;
        public int? Place => InnerItem.Place;
        public DateTime PresentationDate { get; set; }

        public bool IsNight => InnerItem.IsNight;
        /// <summary>
        /// Both flags follow TimeState, which is a plain property with no change notification.
        /// </summary>
        public bool IsYesterday => TimeState == SleepState.Past;
        public bool IsFuture => TimeState == SleepState.Future;
        
        private string _placeHeader;
        public string PlaceHeader
        {
            get => _placeHeader;
            // Only InitSleepPlace sets this.
            private set => SetProperty(ref _placeHeader, value);
        }
        
        private SleepTagDb[] _tags;
        public SleepTagDb[] Tags
        {
            get => _tags;
            set
            {
                SetProperty(ref _tags, value);
                OnPropertyChanged(nameof(IsSleepPlaceVisible));
            }
        }
        
        private PresentationEventModel[] _events;
        public PresentationEventModel[] Events
        {
            get => _events;
            set
            {
                SetProperty(ref _events, value);
                OnPropertyChanged(nameof(IsSleepPlaceVisible));
            }
        }


        public System.Windows.Input.ICommand TapCommand { get; set; }
        public System.Windows.Input.ICommand EditCommand { get; set; }
        public System.Windows.Input.ICommand RemoveCommand { get; set; }

        public string StartTimeString => StartTime.ToString("HH:mm", CultureInfo.CurrentCulture);

        /// <summary>
        /// An open sleep shows "-- --" in place of an end time.
        /// </summary>
        public string EndTimeString => EndTime?.ToString("HH:mm", CultureInfo.CurrentCulture) ?? "-- --";

        public ImageSource TimeImageSource => IsNight ? Icons.NightIcon : Icons.DayIcon;

        /// <summary>
        /// True only when the global setting is on, the record has a place, and InitSleepPlace
        /// supplied a non-empty header.
        /// </summary>
        public bool IsSleepPlaceVisible => AppSettings.ShowSleepPlaces && Place.HasValue && !string.IsNullOrEmpty(PlaceHeader);

        public override bool Equals(object obj) => base.Equals(obj);

        /// <summary>
        /// The hash code comes from the record Id.
        /// </summary>
        public override int GetHashCode() => Id.GetHashCode();
    }
}
