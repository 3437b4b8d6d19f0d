/*
 * Draws one hour of a sleep diagram. Layout segments are stacked from the top as a coloured
 * background, and data segment controls are placed over them, at Height/60 units per minute.
 * Setting either segment array rebuilds every child. While the cell is loaded, a size change also
 * rebuilds it. The lifecycle effect adds the size handler on load and removes it on unload.
 */
using System;
using System.Linq;
using GallaNix.Areas.SleepStats.Models.Diagram;
using GallaNix.Infrastructure.Controls;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GallaNix.Areas.SleepStats.Controls.Diagram
{
    public partial class DiagramHourControl : AbsoluteLayout
    {
        /// <summary>
        /// Starts as an empty array so that a rebuild before any setter runs has nothing to
        /// enumerate rather than null.
        /// </summary>
        WeekDiagramHourSegment[] _layoutSegments = new WeekDiagramHourSegment[0];
        WeekDiagramHourSegment[] _dataSegments = new WeekDiagramHourSegment[0];

        public DiagramHourControl()
        {
            InitializeComponent();

            var lifecycleEffect = new LifecycleEffect();

            lifecycleEffect.Loaded += OnLoaded;
            lifecycleEffect.Unloaded += OnUnloaded;

            Effects.Add(lifecycleEffect);
        }

        void OnLoaded(object sender, EventArgs e)
        {
            SizeChanged += OnSizeChanged;
        }

        void OnUnloaded(object sender, EventArgs e)
        {
            SizeChanged -= OnSizeChanged;
        }

        void OnSizeChanged(object sender, EventArgs e)
        {
            // A negative height means the cell has not been laid out yet, so nothing can be
            // measured.
            if (Height < 0)
                return;

            UpdateControl();
        }

        /// <summary>
        /// The hour this cell draws: its row in the diagram grid.
        /// </summary>
        public int Hour => Grid.GetRow(this);

        public WeekDiagramHourSegment[] LayoutSegments
        {
            private get => _layoutSegments;
            set
            {
                _layoutSegments = value;
                UpdateControl();
            }
        }

        public WeekDiagramHourSegment[] DataSegments
        {
            private get => _dataSegments;
            set
            {
                _dataSegments = value;
                UpdateControl();
            }
        }

        private void UpdateControl()
        {
            if (Height < 0)
                return;

            Children.Clear();

            // Units per minute: a 120-unit-tall cell gives 2, so a 15-minute segment is 30 units
            // high.
            var minimumDuration = Height / 60;
            var drawLayoutSegments = false;
            if (DataSegments != null && DataSegments.Any())
            {
                var duration = DataSegments.Sum(x => GetDurationInMinutes(x.Start, x.End));
                // The background is hidden only when the capped data durations add up to exactly
                // 60, for example 20 plus 40 minutes.
                drawLayoutSegments = duration.Equals(60d);
            }

            if (!drawLayoutSegments)
            {
                double y = 0;
                foreach (var segment in LayoutSegments)
                {
                    // Background segments have no offset and sit back to back, each starting where
                    // the previous one ended.
                    var height = minimumDuration * GetDurationInMinutes(segment.Start, segment.End);
                    var view = new ContentView() { InputTransparent = true };
                    
                    // Any other segment type leaves the view's background unset.
                    switch (segment.Type)
                    {
                        case DiagramSegmentType.NightSleep:
                            view.SetAppThemeColor(BackgroundColorProperty, GallaNix.Resources.Colors.NightSleepOpacityColorLight, GallaNix.Resources.Colors.NightSleepOpacityColorDark);
                            break;
                        case DiagramSegmentType.DaySleep:
                            view.SetAppThemeColor(BackgroundColorProperty, GallaNix.Resources.Colors.DaySleepOpacityColorLight, GallaNix.Resources.Colors.DaySleepOpacityColorDark);
                            break;
                    }

                    SetLayoutBounds(view, new Rectangle(0, y, Width, height));

                    Children.Add(view);
                    y += height;
                }
            }

            if (DataSegments != null)
            {
                double y = 0;
                foreach (var segment in DataSegments)
                {
                    var height = minimumDuration * GetDurationInMinutes(segment.Start, segment.End);
                    // The offset is in minutes from the top of the hour and moves y there. With an
                    // offset of 30 and 2 units per minute, y becomes 60. Later segments without an
                    // offset follow on from that point.
                    if (segment.Offset.HasValue)
                        y = minimumDuration * segment.Offset.Value;

                    var control = new DiagramSegmentControl { SegmentType = segment.Type, BindingContext = segment.DiagramSegment };
                    SetLayoutBounds(control, new Rectangle(0, y, Width, height));

                    Children.Add(control);
                    y += height;
                }
            }
        }

        private static double GetDurationInMinutes(TimeSpan start, TimeSpan end)
        {
            // Durations are capped at 60 so a segment is never taller than the cell. If end is
            // before start, the negative result is returned unchanged.
            var duration = (end - start).TotalMinutes;
            if (duration > 60)
                duration = 60;

            return duration;
        }
    }
}
