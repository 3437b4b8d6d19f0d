/*
 * Draws one day as a vertical timeline inside an AbsoluteLayout, with the day's 1,440 minutes
 * scaled to the control's height. DrawDiagram rebuilds all children in two passes: background
 * bands from LayoutSegments, stacked from the top, then sleep and wake blocks from DataSegments,
 * placed by their time of day, with a round marker for each event of a sleep block. While the
 * control is loaded, every size change triggers a redraw. After changing either segment property,
 * callers must call DrawDiagram themselves.
 */
using System;
using System.Linq;
using GallaNix.Areas.SleepStats.Controls.Diagram;
using GallaNix.Areas.SleepStats.Models.Diagram;
using GallaNix.Infrastructure.Controls;
using GallaNix.Resources;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;

namespace GallaNix.Areas.SleepStats.Controls.DiagramWithEvents
{
	public partial class DiagramWithEventsDayControl : AbsoluteLayout
	{
		/// <summary>
		/// Bands are stacked in order with no gaps, so each band's vertical position depends on the
		/// lengths of all bands before it.
		/// </summary>
		public WeekDiagramHourSegment[] LayoutSegments { get; set; } = Array.Empty<WeekDiagramHourSegment>();

		public DiagramWithEventsDayControl()
		{
			InitializeComponent();

			// The SizeChanged handler is attached only between Loaded and Unloaded. A detached
			// control therefore never redraws, and a reload does not attach the handler twice.
			var lifecycleEffect = new LifecycleEffect();
			lifecycleEffect.Loaded += OnLoaded;
			lifecycleEffect.Unloaded += OnUnloaded;
			Effects.Add(lifecycleEffect);
		}

		public SleepDayDiagramSegmentsCollection DataSegments { get; set; }

		private void OnUnloaded(object sender, EventArgs e)
		{
			SizeChanged -= OnSizeChanged;
		}

		private void OnLoaded(object sender, EventArgs e)
		{
			SizeChanged += OnSizeChanged;
		}

		private void OnSizeChanged(object sender, EventArgs e)
		{
			// Xamarin.Forms reports a negative size before the first layout pass, so drawing is
			// skipped until a real height exists.
			if (Height < 0)
			{
				return;
			}

			DrawDiagram();
		}

		public void DrawDiagram()
		{
			if (Height < 0)
			{
				return;
			}

			// Every call rebuilds from scratch, so clearing here keeps repeated redraws from
			// piling up duplicate views.
			Children.Clear();

			// Example: with a Height of 720, one minute maps to 0.5 units, so a 90-minute band is
			// 45 units tall.
			var oneMinuteHeight = Height / 1_440d;
			var positionY = 0d;

			foreach (var segment in LayoutSegments)
			{
				var itemHeight = oneMinuteHeight * (segment.End - segment.Start).TotalMinutes;

				var control = new ContentView { InputTransparent = true };
				// Segment types other than NightSleep and DaySleep get no background color but
				// still take up vertical space.
				switch (segment.Type)
				{
					case DiagramSegmentType.NightSleep:
						control.SetAppThemeColor(BackgroundColorProperty, Colors.NightSleepOpacityColorLight, Colors.NightSleepOpacityColorDark);
						break;
					case DiagramSegmentType.DaySleep:
						control.SetAppThemeColor(BackgroundColorProperty, Colors.DaySleepOpacityColorLight, Colors.DaySleepOpacityColorDark);
						break;
				}
				AbsoluteLayout.SetLayoutBounds(control, new Rectangle(0, positionY, Width, itemHeight));

				Children.Add(control);

				positionY += itemHeight;
			}

			if (DataSegments?.Segments?.Any() == true)
			{
				foreach (var item in DataSegments.Segments)
				{
					(var positionSleepWakeY, var itemSleepWakeHeight) = CalculateSleepOrWakeHeight(item, oneMinuteHeight);
					View itemDrawView = null;
					// Items that are neither sleep nor wake get no view and are skipped.
					switch (item)
					{
						case SleepDayDiagramSleep sleepItem:
							itemDrawView = new DiagramSegmentControl
							{
								SegmentType = sleepItem.IsNight
									? DiagramSegmentType.NightSleep
									: DiagramSegmentType.DaySleep
							};
							break;
						case SleepDayDiagramWake wakeItem:
							itemDrawView = new DiagramSegmentControl
							{
								SegmentType = DiagramSegmentType.Wake
							};
							break;
					}

					if (itemDrawView != null)
					{
						itemDrawView.BindingContext = item;
						AbsoluteLayout.SetLayoutBounds(itemDrawView, new Rectangle(0, positionSleepWakeY, Width, itemSleepWakeHeight));
						Children.Add(itemDrawView);

						if (item is SleepDayDiagramSleep sleep && sleep.Events?.Any() == true)
						{
							foreach (var @event in sleep.Events)
							{
								// Each event is placed by its offset from the top of the control,
								// not from the sleep block's start.
								var eventItemHeight = CalculateFoodHeight(@event, oneMinuteHeight);

								var eventDrawView = new Frame { InputTransparent = true, HasShadow = false };
								eventDrawView.SetAppThemeColor(BackgroundColorProperty, Colors.SecondaryTextColorLight, Colors.SecondaryTextColorDark);
								eventDrawView.SetAppThemeColor(Frame.BorderColorProperty, Colors.ContentBackgroundColorLight, Colors.ContentBackgroundColorDark);

								var eventItemDiameter = Width / 5;

								eventDrawView.CornerRadius = (float)(eventItemDiameter / 2);

								// The marker's diameter is one fifth of the width, and it is
								// centered both horizontally and on the event's time.
								AbsoluteLayout.SetLayoutBounds(eventDrawView, new Rectangle(Width / 2 - eventItemDiameter / 2, eventItemHeight - eventItemDiameter / 2, eventItemDiameter, eventItemDiameter));

								Children.Add(eventDrawView);
							}
						}
					}
				}
			}
		}

		private (double positionSleepWakeY, double itemSleepWakeHeight) CalculateSleepOrWakeHeight(SleepDayDiagramSegment item, double oneMinuteHeight)
		{
			// Y is measured from midnight of the start date. Example: with a Height of 1440, a
			// 23:00 to 01:00 sleep starts at 1380 and is 120 tall, so it is clipped to 60 and ends
			// at the bottom edge.
			var positionSleepWakeY = (item.StartDate - new DateTime(item.StartDate.Year, item.StartDate.Month, item.StartDate.Day)).TotalMinutes * oneMinuteHeight;
			var itemSleepWakeHeight = (item.EndDate - item.StartDate).TotalMinutes * oneMinuteHeight;
			if (positionSleepWakeY + itemSleepWakeHeight > Height)
			{
				itemSleepWakeHeight = Height - positionSleepWakeY;
			}

			return (positionSleepWakeY, itemSleepWakeHeight);
		}
		private static double CalculateFoodHeight(TimeSpan timeSpan, double oneMinuteHeight)
		{
			var eventItemHeight = timeSpan.TotalMinutes * oneMinuteHeight;
			return eventItemHeight;
		}
	}
}
