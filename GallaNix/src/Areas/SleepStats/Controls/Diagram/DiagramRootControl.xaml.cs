using GallaNix.Areas.SleepStats.Models.Diagram;
using GallaNix.Areas.SleepStats.ViewModels;
using GallaNix.Infrastructure.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Core.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GallaNix.Areas.SleepStats.Controls.Diagram
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DiagramRootControl : BaseSleepStatsControl
    {
        public DiagramRootControl()
        {
            InitializeComponent();

            StartDate = DateTime.Today.AddDays(-6);
            EndDate = DateTime.Today;

            toolbar.BackCommand = PrevIntervalCommand;
            toolbar.NextCommand = NextIntervalCommand;
            toolbar.AcceptPickerCommand = AcceptCommand;

            swipeRight.Command = NextIntervalCommand;
            swipeLeft.Command = PrevIntervalCommand;

            UpdateControl();

            this.SetBinding(IsActiveProperty,
                 new Binding(nameof(SleepStatsViewModel.IsDiagramActive)));
        }

        /// <summary>
        /// Rebuilds the whole week ending at EndDate: StartDate is always recomputed as EndDate
        /// minus 6 days, so only EndDate needs moving to change weeks. For example, EndDate 14
        /// March gives the range 8 to 14 March.
        /// </summary>
        protected override async Task UpdateControl()
        {
            ctrlLoading.IsRunning = true;
            StartDate = EndDate.AddDays(-6);

            var diagramData = (IEnumerable<KeyValuePair<DateTime, SleepDayDiagramSegmentsCollection>>)
                        await GetRawDataForDiagram(StartDate, false);

            // Keeps only days inside the seven-day range. Column order follows the order the data
            // source returns, and each entry becomes one grid column starting at column 1.
            SleepDayDiagramSegmentsCollection[] seemsClnList = diagramData
                .Where(kvp => DateHelper.IsDateIntersected(StartDate, EndDate, kvp.Key))
                .Select(diagramItem => diagramItem.Value)
                .ToArray();

            FillDiagram(grdContent, seemsClnList);

            ctrlLoading.IsRunning = false;
            LastUpdate = DateTime.Now;
        }
        private void FillDiagram(Grid grd,
            IReadOnlyList<SleepDayDiagramSegmentsCollection> segmentsDataCollection)
        {
            // Order matters: the children are cleared first, then the hour cells are created, and
            // only after that can the layout and data segments be attached, because both look the
            // cells up in grd.Children by hour and column.
            grd.Children.Clear();

            FillScale(grdContent);
            FillHeaders(segmentsDataCollection);
            FillEmptySegments(grd, segmentsDataCollection);

            FillLayoutSegments(grd);
            FillDataSegments(grd, segmentsDataCollection);
        }

        private static void FillDataSegments(Grid grd,
            IReadOnlyList<SleepDayDiagramSegmentsCollection> segmentsDataCollection)
        {
            for (int col = 0; col < segmentsDataCollection.Count; col++)
            {
                var daySegments = segmentsDataCollection[col].Segments.OrderBy(segm => segm.StartDate).ToArray();

                for (int hour = 0; hour < 24; hour++)
                {
                    var hourStart = new TimeSpan(hour, 0, 0);
                    var hourEnd = new TimeSpan(hour + 1, 0, 0);

                    var hourDiagramSegments = new List<WeekDiagramHourSegment>();

                    foreach (SleepDayDiagramSegment segment in daySegments)
                    {
                        // Seconds are dropped so that segment bounds compare with the whole-hour
                        // bounds at minute precision.
                        TimeSpan segmentStart = new TimeSpan(segment.StartDate.TimeOfDay.Hours, segment.StartDate.TimeOfDay.Minutes, 0);

                        TimeSpan segmentEnd;

                        // An end of 23:59:59 is treated as running to midnight, so a segment that
                        // reaches the end of the day also fills the last hour. TimeSpan(24, 0, 0)
                        // is one day, which is above every hourEnd except hour 23's.
                        if (segment.EndDate.TimeOfDay.Hours == 23 &&
                            segment.EndDate.TimeOfDay.Minutes == 59 &&
                            segment.EndDate.TimeOfDay.Seconds == 59)
                        {
                            segmentEnd = new TimeSpan(24, 0, 0);
                        }
                        else
                        {
                            segmentEnd = new TimeSpan(segment.EndDate.TimeOfDay.Hours, segment.EndDate.TimeOfDay.Minutes, 0);
                        }

                        bool startISInRange = TimeSpanHelper.IsIntersectedWithoutBounds(hourStart, hourEnd, segmentStart);
                        bool endISInRange = TimeSpanHelper.IsIntersectedWithoutBounds(hourStart, hourEnd, segmentEnd);

                        // A segment that starts or ends strictly inside this hour splits the hour.
                        // Every segment of the day touching the hour is then cut into pieces, not
                        // only the current one.
                        if (startISInRange || endISInRange)
                        {
                            var deviders = daySegments.Where(x => TimeSpanHelper.IsIntersected(x.StartDate.TimeOfDay, x.EndDate.TimeOfDay, hourStart, hourEnd)).OrderBy(x => x.StartDate).ToArray();


                            for (int divInd = 0; divInd < deviders.Length; divInd++)
                            {
                                var newSeg = new WeekDiagramHourSegment { DiagramSegment = deviders[divInd] };

                                var wSeg = deviders[divInd];

                                int? offsetVal = null;

                                TimeSpan maxDevide;
                                TimeSpan minDevide;

                                if (divInd == 0)
                                {
                                    // The first piece is clamped to the hour, and a start after
                                    // the hour begins becomes a minute offset. For example, sleep
                                    // from 10:20 to 11:40 in hour 10 gives 10:20 to 11:00 with
                                    // offset 20.
                                    maxDevide = wSeg.EndDate.TimeOfDay > hourEnd ? hourEnd : wSeg.EndDate.TimeOfDay;
                                    minDevide = wSeg.StartDate.TimeOfDay > hourStart ? wSeg.StartDate.TimeOfDay : hourStart;

                                    if (minDevide.Minutes > 0)
                                    {
                                        offsetVal = minDevide.Minutes;
                                    }
                                }
                                else
                                {
                                    // The last piece always runs to hourEnd, and middle pieces end
                                    // at their own segment's end. The seconds of the bounds are
                                    // kept here.
                                    if (divInd == deviders.Length - 1)
                                    {
                                        maxDevide = hourEnd;
                                        minDevide = wSeg.StartDate.TimeOfDay;
                                    }
                                    else
                                    {
                                        maxDevide = deviders[divInd].EndDate.TimeOfDay;
                                        minDevide = wSeg.StartDate.TimeOfDay;
                                    }
                                }

                                // Several segments in the same hour each rebuild the same set of
                                // pieces, so identical Start and End pairs are added only once.
                                if (hourDiagramSegments.FirstOrDefault(x => x.Start == minDevide && x.End == maxDevide) == null)
                                {
                                    newSeg.Start = minDevide;
                                    newSeg.End = maxDevide;
                                    newSeg.Type = GetSegmentType(wSeg);
                                    newSeg.Offset = offsetVal;

                                    hourDiagramSegments.Add(newSeg);
                                }
                            }
                        }
                        else if (segmentStart == hourStart && segmentEnd == hourEnd)
                        {
                            var wholeHoursDiagramSegment = new WeekDiagramHourSegment
                            {
                                DiagramSegment = segment,
                                Start = hourStart,
                                End = hourEnd,
                                Type = GetSegmentType(segment)
                            };

                            hourDiagramSegments.Add(wholeHoursDiagramSegment);
                        }
                        else if (TimeSpanHelper.IsIntersected(segmentStart, segmentEnd, hourStart, hourEnd))
                        {
                            var intersectedDiagramSegment = new WeekDiagramHourSegment
                            {
                                DiagramSegment = segment,
                                Start = hourStart,
                                End = hourEnd,
                                Type = GetSegmentType(segment)
                            };

                            hourDiagramSegments.Add(intersectedDiagramSegment);
                        }
                    }

                    // Data columns are shifted by one because column 0 holds the left hour scale.
                    // Cells are only given segments when the hour has any, so empty hours keep the
                    // DataSegments they were created with.
                    var diagram = grd.Children
                        .Where(view => view is DiagramHourControl)
                        .Cast<DiagramHourControl>()
                        .FirstOrDefault(diag => diag.Hour == hour && Grid.GetColumn(diag) == col + 1);

                    if (diagram != null && (hourDiagramSegments.Any()))
                    {
                        diagram.DataSegments = hourDiagramSegments.ToArray();
                    }
                }
            }
        }

        /// <summary>
        /// Paints the day and night background for every hour in every column, based on
        /// NightTimeHelper's boundaries.
        /// </summary>
        private static void FillLayoutSegments(Grid grd)
        {
            for (int hour = 0; hour < 24; hour++)
            {
                var hourStart = new TimeSpan(hour, 0, 0);
                var hourEnd = new TimeSpan(hour+1, 0, 0);

                // Hour 23 ends at 23:59, because TimeSpan(24, 0, 0) is a whole day and would not
                // compare as a time of day.
                if (hour == 23)
                {
                    hourEnd = new TimeSpan(23, 59, 0);
                }

                var diagramLayout = new List<WeekDiagramHourSegment>();

                bool dayNightTimeNightIntersected = TimeSpanHelper.IsIntersectedWithoutBounds(hourStart, hourEnd, NightTimeHelper.NightTimeEnd);
                bool dayNightTimeDayIntersected = TimeSpanHelper.IsIntersectedWithoutBounds(hourStart, hourEnd, NightTimeHelper.NightTimeStart);

                // An hour that contains the night's end is split, with night up to NightTimeEnd
                // and day after it. An hour that contains NightTimeStart is split the other way.
                // Only the first matching boundary is used in any one hour.
                if (dayNightTimeNightIntersected)
                {
                    diagramLayout.Add(new WeekDiagramHourSegment { Type = DiagramSegmentType.NightSleep, Start = hourStart, End = NightTimeHelper.NightTimeEnd });
                    diagramLayout.Add(new WeekDiagramHourSegment { Type = DiagramSegmentType.DaySleep, Start = NightTimeHelper.NightTimeEnd, End = hourEnd });
                }  
                else if (dayNightTimeDayIntersected)
                {
                    diagramLayout.Add(new WeekDiagramHourSegment { Type = DiagramSegmentType.DaySleep, Start = hourStart, End = NightTimeHelper.NightTimeStart });
                    diagramLayout.Add(new WeekDiagramHourSegment { Type = DiagramSegmentType.NightSleep, Start = NightTimeHelper.NightTimeStart, End = hourEnd });
                }
                else if (NightTimeHelper.IsNightTime(hourStart) == false && NightTimeHelper.IsNightTime(hourEnd) == false)
                {

                    diagramLayout.Add(new WeekDiagramHourSegment { Type = DiagramSegmentType.DaySleep, Start = hourStart, End = hourEnd });
                }
                else
                {

                    diagramLayout.Add(new WeekDiagramHourSegment { Type = DiagramSegmentType.NightSleep, Start = hourStart, End = hourEnd });
                }

                foreach (var diagram in grd.Children.Where(view => view is DiagramHourControl).Cast<DiagramHourControl>().Where(diag => diag.Hour == hour))
                {
                    diagram.LayoutSegments = diagramLayout.ToArray();
                }
            }
        }

        /// <summary>
        /// The headers are fixed controls for up to seven days. Entries past the seventh are
        /// ignored, and headers with no matching day keep their previous Date.
        /// </summary>
        private void FillHeaders(
            IReadOnlyList<SleepDayDiagramSegmentsCollection> segmentsDataCollection)
        {
            for (int i = 0; i < segmentsDataCollection.Count; i++)
            {
                switch (i)
                {
                    case 0:
                        ctrlHeader1.Date = segmentsDataCollection[i].Date;
                        break;
                    case 1:
                        ctrlHeader2.Date = segmentsDataCollection[i].Date;
                        break;
                    case 2:
                        ctrlHeader3.Date = segmentsDataCollection[i].Date;
                        break;
                    case 3:
                        ctrlHeader4.Date = segmentsDataCollection[i].Date;
                        break;
                    case 4:
                        ctrlHeader5.Date = segmentsDataCollection[i].Date;
                        break;
                    case 5:
                        ctrlHeader6.Date = segmentsDataCollection[i].Date;
                        break;
                    case 6:
                        ctrlHeader7.Date = segmentsDataCollection[i].Date;
                        break;
                }
            }
        }
        private static void FillEmptySegments(
            Grid grd,
            IReadOnlyCollection<SleepDayDiagramSegmentsCollection> diagramData)
        {
            // Creates one DiagramHourControl per day column, in columns 1 to Count, for each of
            // the 24 hour rows. When fewer than seven days come back, the later columns are left
            // without cells.
            for (int col = 1; col <= diagramData.Count; col++)
            {
                for (int hour = 0; hour < 24; hour++)
                {
                    var diagramSegment = new DiagramHourControl();

                    Grid.SetColumn(diagramSegment, col);
                    Grid.SetRow(diagramSegment, hour);

                    grd.Children.Add(diagramSegment);
                }
            }
        }
        /// <summary>
        /// Draws the hour labels on both sides: column 0 on the left and column 8 on the right,
        /// after the seven day columns. The labels are input-transparent so that swipes pass
        /// through them to the grid.
        /// </summary>
        private static void FillScale(Grid grd)
        {
            for (int hour = 0; hour < 24; hour++)
            {
                var descriptionLeft = new Label
                {
                    Text = $"{hour:D2}",
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    LineBreakMode = LineBreakMode.NoWrap,
                    InputTransparent = true,
                    FontSize = GallaNix.Resources.FontSizes.MicroFontSize
                };

                descriptionLeft
                    .SetAppThemeColor(Label.TextColorProperty, GallaNix.Resources.Colors.SecondaryTextColorLight,
                                                               GallaNix.Resources.Colors.SecondaryTextColorDark);

                Grid.SetColumn(descriptionLeft, 0);
                Grid.SetRow(descriptionLeft, hour);

                grd.Children.Add(descriptionLeft);

                var descriptionRight = new Label
                {
                    Text = $"{hour:D2}",
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    LineBreakMode = LineBreakMode.NoWrap,
                    InputTransparent = true,
                    FontSize = GallaNix.Resources.FontSizes.MicroFontSize
                };

                descriptionRight
                    .SetAppThemeColor(Label.TextColorProperty, GallaNix.Resources.Colors.SecondaryTextColorLight,
                                                               GallaNix.Resources.Colors.SecondaryTextColorDark);

                Grid.SetColumn(descriptionRight, 8);
                Grid.SetRow(descriptionRight, hour);

                grd.Children.Add(descriptionRight);
            }
        }
    }
}
