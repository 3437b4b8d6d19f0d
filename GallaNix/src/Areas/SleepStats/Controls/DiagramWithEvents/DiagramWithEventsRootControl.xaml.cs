using GallaNix.Areas.SleepStats.Controls.Diagram;
using GallaNix.Areas.SleepStats.Models.Diagram;
using GallaNix.Infrastructure.Helpers;
using Xamarin.Core.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GallaNix.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GallaNix.Areas.SleepStats.Controls.DiagramWithEvents;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class DiagramWithEventsRootControl : BaseSleepStatsControl
{
    public DiagramWithEventsRootControl()
    {
        InitializeComponent();

        StartDate = DateTime.Today.AddDays(-6);
        EndDate = DateTime.Today;

        toolbar.BackCommand = PrevIntervalCommand;
        toolbar.AcceptPickerCommand = AcceptCommand;
        toolbar.NextCommand = NextIntervalCommand;

        // A right swipe moves forward and a left swipe moves back, matching the Next and Back
        // toolbar commands.
        swipeRight.Command = NextIntervalCommand;
        swipeLeft.Command = PrevIntervalCommand;

        // The returned task is not awaited, so the constructor returns before the first data load
        // finishes.
        UpdateControl();

        SetBinding(IsActiveProperty, new Binding("IsDiagramWithEventsActive"));
    }

    /// <summary>
    /// Rebuilds the whole grid on every call: children are cleared, then headers, scale and day
    /// columns are added again from freshly loaded data.
    /// </summary>
    protected override async Task UpdateControl()
    {
        ctrlLoading.IsRunning = true;
        // The window is always re-derived from EndDate, so stepping commands only need to move
        // EndDate; the range is seven calendar days inclusive, e.g. EndDate 14th gives StartDate
        // 8th.
        StartDate = EndDate.AddDays(-6);
        var data = (await GetRawDataForDiagram(StartDate, true))
            .Where(kvp => DateHelper.IsDateIntersected(StartDate, EndDate, kvp.Key))
            .Select(diagramItem => diagramItem.Value).ToArray();
        // Clearing after the await keeps the old chart visible while data loads; clearing earlier
        // would show an empty grid during the fetch.
        grdContent.Children.Clear();

        FillHeaders(data);
        FillScale();
        FillSegments(data);

        ctrlLoading.IsRunning = false;
        LastUpdate = DateTime.Now;
    }

    private void FillScale()
    {
        var scaleLeftGrid = new Grid { RowSpacing = 0 };

        // Twenty equal rows per... rather, 24 equal rows, one per hour label from 00 to 23, so
        // each label lines up with the hour band of the day columns.
        for (var i = 0; i < 24; i++)
        {
            scaleLeftGrid.RowDefinitions.Add(new RowDefinition());
            var scalePart = new Label
            {
                Text = string.Format("{0:D2}", i),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.NoWrap,
                InputTransparent = true,
                FontSize = FontSizes.MicroFontSize
            };
            scalePart.SetAppThemeColor(Label.TextColorProperty, Colors.SecondaryTextColorLight,
                Colors.SecondaryTextColorDark);

            Grid.SetRow(scalePart, i);
            scaleLeftGrid.Children.Add(scalePart);
        }

        grdContent.Children.Add(scaleLeftGrid);

        var scaleRightGrid = new Grid { RowSpacing = 0 };

        for (var i = 0; i < 24; i++)
        {
            scaleRightGrid.RowDefinitions.Add(new RowDefinition());
            var scalePart = new Label
            {
                Text = string.Format("{0:D2}", i),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.NoWrap,
                InputTransparent = true,
                FontSize = FontSizes.MicroFontSize
            };
            scalePart.SetAppThemeColor(Label.TextColorProperty, Colors.SecondaryTextColorLight,
                Colors.SecondaryTextColorDark);

            Grid.SetRow(scalePart, i);
            scaleRightGrid.Children.Add(scalePart);
        }

        // Column 8 is the right edge, after the seven day columns, so the scale appears on both
        // sides of the chart.
        Grid.SetColumn(scaleRightGrid, 8);
        grdContent.Children.Add(scaleRightGrid);
    }


    /// <summary>
    /// Only the first seven items get a header; with fewer items the remaining headers keep
    /// whatever date they held before.
    /// </summary>
    private void FillHeaders(IReadOnlyList<SleepDayDiagramSegmentsCollection> segmentsDataCollection)
    {
        for (var i = 0; i < segmentsDataCollection.Count; i++)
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

    private void FillSegments(IReadOnlyList<SleepDayDiagramSegmentsCollection> sleepDayDiagramSegmentsCollections)
    {
        var layoutSegments = new[]
        {
            new WeekDiagramHourSegment
            {
                // The three layout bands cover one day: night until NightTimeEnd, day until
                // NightTimeStart, then night again until 23:59:59.
                Type = DiagramSegmentType.NightSleep, Start = new TimeSpan(0, 0, 0),
                End = NightTimeHelper.NightTimeEnd
            },
            new WeekDiagramHourSegment
            {
                Type = DiagramSegmentType.DaySleep, Start = NightTimeHelper.NightTimeEnd,
                End = NightTimeHelper.NightTimeStart
            },
            new WeekDiagramHourSegment
            {
                Type = DiagramSegmentType.NightSleep, Start = NightTimeHelper.NightTimeStart,
                End = new TimeSpan(23, 59, 59)
            }
        };

        for (var i = 0; i < sleepDayDiagramSegmentsCollections.Count; i++)
        {
            var diagramSegment = sleepDayDiagramSegmentsCollections[i];
            // The frame clips the day diagram to rounded corners without adding padding or a
            // shadow.
            var container = new Frame { CornerRadius = 4, IsClippedToBounds = true, HasShadow = false, Padding = 0, BackgroundColor = Color.Transparent};

            var diagram = new DiagramWithEventsDayControl
            {
                DataSegments = diagramSegment,
                LayoutSegments = layoutSegments
            };

            diagram.DrawDiagram();

            container.Content = diagram;

            // Column 0 holds the left hour scale, so day i goes into column i + 1, giving columns
            // 1 to 7 for a full week.
            Grid.SetColumn(container, i + 1);
            grdContent.Children.Add(container);
        }
    }
}
