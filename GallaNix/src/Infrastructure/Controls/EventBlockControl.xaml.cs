/*
 * Shows a list of events as a vertical timeline with a duration label between each pair. Assigning
 * Items rebuilds the whole layoutEvents stack, newest event first. A leading label gives the time
 * from the newest event to ParentEndDate. A trailing label gives the time from ParentStartDate to
 * the oldest event. PresentationEventModel carries each event's date, type and display comment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Resources;
using Xamarin.Core.Extensions;
using Xamarin.Core.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GallaNix.Infrastructure.Controls
{
    public partial class EventBlockControl : Grid
    {
        public static readonly BindableProperty ItemsProperty = BindableProperty.Create(
            nameof(Items),
            typeof(PresentationEventModel[]),
            typeof(EventBlockControl),
            null,
            propertyChanged: OnItemsChanged);
        public EventBlockControl()
        {
            InitializeComponent();
        }

        public PresentationEventModel[] Items
        {
            get => (PresentationEventModel[])this.GetValue(ItemsProperty);
            set => this.SetValue(ItemsProperty, value);
        }

        /// <summary>
        /// Runs only when Items is assigned, so later edits to the models, such as their parent
        /// dates, do not redraw until an array is assigned again.
        /// </summary>
        private static void OnItemsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var c = (EventBlockControl)bindable;
            // Cleared first so a new array replaces, rather than appends to, the previous rows.
            c.layoutEvents.Children.Clear();

            var items = (PresentationEventModel[])newValue;
            if (items != null && items.Any())
            {
                c.IsVisible = true;
                var eventViews = new List<View>();
                // Sorting newest first means each following interval reaches back to an older
                // event. For example, three events produce seven views: leading label, event,
                // label, event, label, event, trailing label.
                var orderedItems = items.OrderByDescending(x => x.Date).ToArray();

                for (var i = 0; i < orderedItems.Length; i++)
                {
                    // Only the newest event gets a label above it, measured against the first
                    // item's ParentEndDate.
                    if (i == 0)
                    {
                        eventViews.Add(GetIntervalLabel(
                            TimeSpanHelper.GetDuration(orderedItems[i].Date, orderedItems[i].ParentEndDate), false));
                    }

                    var currentEvent = new EventItemControl
                    {
                        Data = orderedItems[i]
                    };
                    eventViews.Add(currentEvent);

                    // A middle label measures the gap to the next, older event. The last one
                    // measures back to that item's ParentStartDate.
                    var duration = i < orderedItems.Length - 1
                        ? TimeSpanHelper.GetDuration(orderedItems[i + 1].Date, orderedItems[i].Date)
                        : TimeSpanHelper.GetDuration(orderedItems[i].ParentStartDate, orderedItems[i].Date);
                    // Passing true only for the last item adds the from-sleep-start suffix. Every
                    // other interval label gets null and shows the bare duration.
                    var interval = GetIntervalLabel(duration, i == orderedItems.Length - 1 ? (bool?)true : null);
                    eventViews.Add(interval);
                }

                // Added in one batch after the whole list is built, rather than one child at a
                // time.
                c.layoutEvents.Children.AddRange(eventViews);
            }
            else
            {
                c.IsVisible = false;
            }
        }

        /// <summary>
        /// Defaults to true.
        /// </summary>
        public static readonly BindableProperty WithHeaderProperty = BindableProperty.Create(
            nameof(WithHeader),
            typeof(bool),
            typeof(EventBlockControl),
            true);

        public bool WithHeader
        {
            get => (bool)GetValue(WithHeaderProperty);
            set => SetValue(WithHeaderProperty, value);
        }


        #region Private methods

        /// <summary>
        /// A null labelType gives a plain duration. True appends FromSleepStart and false appends
        /// TillSleepEnd. The default argument makes the plain form the usual case.
        /// </summary>
        private static Label GetIntervalLabel(TimeSpan duration, bool? labelType = null)
        {
            var label = new Label
            {
                FontSize = FontSizes.MicroFontSize,
                FontAttributes = FontAttributes.Italic
            };
            if (labelType != null)
            {
                if (labelType.Value)
                {
                    label.Text = $"{StringHelper.GetDurationString(duration)} {LocalizedResources.FromSleepStart}";
                }
                else
                {
                    label.Text = $"{StringHelper.GetDurationString(duration)} {LocalizedResources.TillSleepEnd}";
                }
            }
            else
            {
                label.Text = $"{StringHelper.GetDurationString(duration)}";
            }

            label.SetAppThemeColor(Label.TextColorProperty, Colors.SecondaryTextColorLight, Colors.SecondaryTextColorDark);

            return label;
        }

        #endregion

        public sealed class PresentationEventModel
        {

            public PresentationEventModel()
            {

            }

            /// <summary>
            /// Type is assigned before Comment because GetComment reads Type.
            /// </summary>
            public PresentationEventModel(DateTime date, int? type, string comment)
            {
                Date = date;
                Type = type;
                Comment = GetComment(comment);

            }

            public DateTime ParentStartDate { get; set; }
            public DateTime ParentEndDate { get; set; }
            public DateTime Date { get; }
            public int? Type { get; }
            public string Comment { get; }
            private string GetComment(string comment)
            {

                // A null or unknown Type falls to the generic Event caption.
                var realComment = Type switch
                {
                    0 => $"- {LocalizedResources.SleepBreak} -",
                    1 => $"- {LocalizedResources.Food} -",
                    _ => $"- {LocalizedResources.Event} -"
                };
                // The user's text, if any, goes on its own line under the caption. A null or empty
                // comment leaves only the caption.
                if (!string.IsNullOrEmpty(comment))
                {
                    realComment += Environment.NewLine + comment;
                }
                return realComment;
            }

        }
    }
}
