/*
 * Shared helpers for the home-screen widgets. They pick a light or dark layout, read widget ids
 * from a broadcast Intent, build a PendingIntent for each widget's buttons, and carry out the
 * button actions against the sleep and event stores: start sleep, stop sleep and add an event.
 * Each sleep action looks for an open sleep under today's date first and then under yesterday's,
 * so a sleep begun before midnight is still found. The text helpers turn durations into strings
 * and enlarge and bold the words that contain digits.
 */
using Android.App;
using Android.Appwidget;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Widget;
using GallaNix.Areas.SleepList.Models;
using GallaNix.DAL.Models.Children;
using GallaNix.DAL.Models.Events;
using GallaNix.DAL.Models.Sleeps;
using GallaNix.DAL.Repositories;
using GallaNix.DAL.Repositories.Criterias;
using GallaNix.Droid.Infrastructure.Helpers;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Infrastructure.Services;
using GallaNix.Infrastructure.Settings;
using GallaNix.Models;
using GallaNix.Models.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Core.Helpers;

namespace GallaNix.Droid.Infrastructure.Widget
{
	internal static class WidgetCommon
	{
		/// <summary>
		/// Action strings for the widget buttons. GetPendingIntent sets one as the Intent action,
		/// so a receiver can tell which button was pressed by comparing the action against these.
		/// </summary>
		internal const string StartSleepClick = "BeginSleepClickTag";
		internal const string StopSleepClick = "StopSleepClickTag";
		internal const string RefreshClick = "RefreshClickTag";
		internal const string CreateEventClick = "CreateEventTag";

		internal static RemoteViews GetRemoteView(this Context context, int lightLayoutId, int darkLayoutId)
		{
			RemoteViews remoteViews;

			// Dark always uses the dark layout. Auto follows the system dark mode, and Manual
			// follows the time check in WidgetDarkModeHelper. Any other theme value falls to the
			// light layout.
			switch (WidgetSettings.WidgetTheme)
			{
				case ThemeEnum.Dark:
					remoteViews = new RemoteViews(context.PackageName, darkLayoutId);
					break;

				case ThemeEnum.Auto:
					remoteViews = DarkModeHelper.IsDarkMode ? new RemoteViews(context.PackageName, darkLayoutId) : new RemoteViews(context.PackageName, lightLayoutId);
					break;

				case ThemeEnum.Manual:
					remoteViews = WidgetDarkModeHelper.IsDarkModeTime() ? new RemoteViews(context.PackageName, darkLayoutId) : new RemoteViews(context.PackageName, lightLayoutId);
					break;

				default:
					remoteViews = new RemoteViews(context.PackageName, lightLayoutId);
					break;
			}

			return remoteViews;
		}

		internal static bool IsFullVersion(IBillingRepository billingRepository)
		{
			// The full-version product id is looked up first and the monthly subscription second.
			// The first non-null purchase decides the result.
			var purchase = billingRepository.GetByProductId("babysleeptracker_fullversion") ?? billingRepository.GetByProductId(BillingNames.SubscriptionMonth1);

			// A stored purchase counts only when its PurchaseState is 0. With no stored purchase,
			// the in-app ids in AppSettings.InApps are checked instead.
			if (purchase != null)
				return purchase.PurchaseState == 0;

			else
				return AppSettings.InApps.Contains("gallanix_no_ads") || AppSettings.InApps.Contains("babysleeptracker_fullversion");
		}

		internal static ChildItemDb FindSelected(IChildRepository childRepository)
		{
			return childRepository.FindSelected();
		}

		internal static IReadOnlyCollection<int> GetWidgetIds(Intent intent)
		{
			var result = new List<int>(10);
			// The array extra wins when it holds at least one id, so [5, 7] gives {5, 7}.
			// Otherwise the single-id extra is read with 0 as the missing default. An id of 0 is
			// never returned, and an Intent with neither extra yields an empty list.
			var widgetIds = intent.GetIntArrayExtra(AppWidgetManager.ExtraAppwidgetIds);

			if (widgetIds != null && widgetIds.Any())
				result.AddRange(widgetIds);

			else
			{
				var id = intent.GetIntExtra(AppWidgetManager.ExtraAppwidgetId, 0);

				if (id != 0)
					result.Add(id);
			}

			return result;
		}

		internal static IList<IDurationItem> GenerateSleepList(ISleepFacade sleepFacade, DateTime date, int childId)
		{
			return sleepFacade.GenerateSleepList(new SleepListCriteria
			{
				Date = date,
				ChildId = childId,
				WithFuture = false
			});
		}

		internal static void StartNewSleep(ISleepFacade sleepFacade, ISleepPlaceRepository placeRepository, int childId)
		{
			// A sleep counts as running only if it has no end and has already started. Today's
			// open sleep is preferred. Yesterday's is checked only when today's is missing or
			// starts later than now, so a night sleep begun before midnight still blocks a second
			// start.
			var onTime = sleepFacade.GetSleepWithoutEnd(new SleepSearchCriteria
			{
				Date = DateTime.Today,
				ChildId = childId,
				WithFuture = false
			});

			if (onTime == null || onTime.StartTime > DateTime.Now)
				onTime = sleepFacade.GetSleepWithoutEnd(new SleepSearchCriteria
				{
					Date = DateTime.Today.AddDays(-1),
					ChildId = childId,
					WithFuture = false
				});

			// A new sleep is opened at the current time only when no running sleep is found.
			// Otherwise the call does nothing, so repeated taps don't stack sleeps.
			if (onTime == null || onTime.StartTime > DateTime.Now)
			{
				var nTime = new SleepItemDb
				{
					StartTime = DateTime.Now,
					ChildId = childId
				};

				// The night flag and the place lookup share isNight, so the place comes from the
				// last sleep of the same day or night kind.
				var isNight = NightTimeHelper.IsNightTime();

				if (isNight)
					nTime.IsNight = true;

				var lastSleepPlace = sleepFacade.GetLastSleepPlace(isNight);

				// null means no earlier sleep of this day or night kind, so the first place in the
				// repository is used.
				if (lastSleepPlace == null)
				{
					var firstSleepPlace = placeRepository.GetFirstPlace();
					nTime.Place = firstSleepPlace.Id;
				}

				else
					nTime.Place = lastSleepPlace;

				sleepFacade.AddOrUpdate(nTime);
			}
		}

		internal static void StopSleep(ISleepFacade sleepFacade, int childId)
		{
			SleepItemDb sleepItem = null;

			var onTime = sleepFacade.GetSleepWithoutEnd(new SleepSearchCriteria
			{
				Date = DateTime.Today,
				ChildId = childId,
				WithFuture = false
			});

			// This uses the same today-then-yesterday search as StartNewSleep. The found sleep is
			// closed by setting its EndTime to now on the loaded item, which AddOrUpdate then
			// saves.
			if (onTime != null && onTime.StartTime <= DateTime.Now && !onTime.EndTime.HasValue)
			{
				sleepItem = onTime;
				sleepItem.EndTime = DateTime.Now;
			}
			else
			{
				var nTime = sleepFacade.GetSleepWithoutEnd(new SleepSearchCriteria
				{
					Date = DateTime.Today.AddDays(-1),
					ChildId = childId,
					WithFuture = false
				});

				if (nTime != null && nTime.StartTime <= DateTime.Now && !nTime.EndTime.HasValue)
				{
					sleepItem = nTime;
					sleepItem.EndTime = DateTime.Now;
				}
			}

			sleepFacade.AddOrUpdate(sleepItem);
		}

		internal static string GetWakeMessage(Context context, IDurationItem wake)
		{
			string result;

			// A wake that has started and has an end shows its length as a duration string. A wake
			// that is still open, not yet started or null gets the same fixed resource text.
			if (wake != null && wake.StartTime <= DateTime.Now)
			{
				if (wake.EndTime.HasValue)
				{
					var duration = TimeSpanHelper.GetDuration(wake.StartTime, wake.EndTime);
					result = StringHelperDroid.GetDurationString(context, duration);
				}
				else
					result = context.GetText(2131623979);
			}
			else
				result = context.GetText(2131623979);

			return result;
		}

		internal static SpannableString GetSpannableString(string message)
		{
			var result = new SpannableString(message);

			var messageStrings = message.Split(' ', StringSplitOptions.RemoveEmptyEntries);

			// Splitting drops empty entries. A message without any digit is returned with no
			// styling.
			if (messageStrings.All(word => word.All(c => !char.IsDigit(c))))
				return result;

			// pos tracks each word's start by adding the word's length plus one separator. For
			// example, "2 h 15 min" styles [0,1) for "2" and [4,6) for "15".
			var pos = 0;

			for (int i = 0; i < messageStrings.Length; i++)
			{
				var word = messageStrings[i];

				if (!word.Any(e => char.IsDigit(e)))
				{
					pos += word.Length + 1;
					continue;
				}

				// Each word that contains a digit is drawn at 1.4 times the size and in bold.
				// ExclusiveExclusive keeps both styles from spreading to text inserted at either
				// edge.
				result.SetSpan(new RelativeSizeSpan(1.4f), pos, pos + word.Length, SpanTypes.ExclusiveExclusive);
				result.SetSpan(new StyleSpan(TypefaceStyle.Bold), pos, pos + word.Length, SpanTypes.ExclusiveExclusive);
				pos += word.Length + 1;
			}

			return result;
		}

		internal static string GetSleepMessage(Context context, IDurationItem sleep)
		{
			// sleep is dereferenced, so it must not be null. Its EndTime is passed on as is, and
			// TimeSpanHelper works out the span that gets formatted.
			var duration = TimeSpanHelper.GetDuration(sleep.StartTime, sleep.EndTime);
			return StringHelperDroid.GetDurationString(context, duration);
		}

		internal static PendingIntent GetPendingIntent(Context context, Type widgetType, string action, int widgetId)
		{
			var intentToRun = new Intent(context, widgetType);
			intentToRun.SetAction(action);
			intentToRun.PutExtra(AppWidgetManager.ExtraAppwidgetId, widgetId);

			// The widget id is the request code: extras don't tell PendingIntents apart, so one
			// code for all would hand every widget's button the first widget's id.
			return PendingIntent.GetBroadcast(context, widgetId, intentToRun, 0);
		}

		internal static void CreateEvent(ISleepRepository sleepRepository, IEventsRepository eventsRepository, int childId)
		{
			// Any sleep without an end found today or yesterday qualifies here, with no check on
			// its start time. If none is found, no event is written.
			var onTime = sleepRepository.GetSleepWithoutEnd(new SleepSearchCriteria
			{
				Date = DateTime.Today,
				ChildId = childId,
				WithFuture = false
			});

			if (onTime == null)
				onTime = sleepRepository.GetSleepWithoutEnd(new SleepSearchCriteria
				{
					Date = DateTime.Today.AddDays(-1),
					ChildId = childId,
					WithFuture = false
				});

			if (onTime == null)
				return;

			// The event is stamped with the current time and linked to the open sleep through
			// SleepId and to the child.
			var eventItem = new SleepFoodDb
			{
				StartDate = DateTime.Now,
				SleepId = onTime.Id,
				ChildId = childId,
				Type = 2
			};

			eventsRepository.AddOrUpdate(eventItem);
		}

		internal static SleepFoodDb[] GetEventsBySleep(IEventsRepository eventsRepository, int sleepId, int childId)
		{
			return eventsRepository.GetEventsBySleep(sleepId, childId);
		}
	}
}
