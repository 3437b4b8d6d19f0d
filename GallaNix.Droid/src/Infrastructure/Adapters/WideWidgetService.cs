using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Widget;
using GallaNix.DAL.Models.Events;
using GallaNix.DAL.Repositories.Criterias;
using GallaNix.Droid.Infrastructure.DAL;
using GallaNix.Droid.Infrastructure.Helpers;
using GallaNix.Infrastructure.Settings;

namespace GallaNix.Droid.Infrastructure.Adapters
{
    /// <summary>
    /// Gives the wide widget's event list (remoteItemStackView) its rows: the events of the
    /// running sleep, newest first.
    /// </summary>
    [Service(Permission = "android.permission.BIND_REMOTEVIEWS", Exported = false)]
    public sealed class WideWidgetService : RemoteViewsService
    {
        public override IRemoteViewsFactory OnGetViewFactory(Intent intent)
        {
            return new EventsFactory(this);
        }

        /// <summary>
        /// Android keeps one factory per adapter intent, extras ignored, so the "events" extra the
        /// widget sends would stay as it was at the first binding. The rows are read from the
        /// database instead, on every data change the widget notifies.
        /// </summary>
        private sealed class EventsFactory : Java.Lang.Object, IRemoteViewsFactory
        {
            private readonly Context _context;
            private SleepFoodDb[] _events = Array.Empty<SleepFoodDb>();
            private Context _localized;

            public EventsFactory(Context context)
            {
                _context = context;
            }

            public int Count => _events.Length;

            public bool HasStableIds => true;

            public RemoteViews LoadingView => null;

            public int ViewTypeCount => 1;

            public long GetItemId(int position) => _events[position].Id;

            public RemoteViews GetViewAt(int position)
            {
                var item = _events[position];
                var row = new RemoteViews(_context.PackageName, Resource.Layout.wide_widget_item);
                row.SetTextViewText(Resource.Id.eventTimeTextView, item.StartDate.ToString("HH:mm"));
                row.SetTextViewText(Resource.Id.eventTypeTextView, _localized.GetText(GetTypeText(item.Type)));

                return row;
            }

            public void OnCreate()
            {
            }

            /// <summary>
            /// The running sleep is found as the widget's event button finds it: today's, else
            /// yesterday's.
            /// </summary>
            public void OnDataSetChanged()
            {
                _localized = _context.ChangeLocale(LanguageSettings.SelectedLanguage, LanguageSettings.SelectedCountry);

                var dbContext = DbContextHelper.GetDbContext();
                var child = dbContext.GetChildRepository().FindSelected();
                var sleepRepository = dbContext.GetSleepRepository();

                if (child == null)
                {
                    _events = Array.Empty<SleepFoodDb>();
                    return;
                }

                var sleep = sleepRepository.GetSleepWithoutEnd(new SleepSearchCriteria { Date = DateTime.Today, ChildId = child.Id, WithFuture = false })
                    ?? sleepRepository.GetSleepWithoutEnd(new SleepSearchCriteria { Date = DateTime.Today.AddDays(-1), ChildId = child.Id, WithFuture = false });

                _events = sleep == null
                    ? Array.Empty<SleepFoodDb>()
                    : dbContext.GetEventsRepository().GetEventsBySleep(sleep.Id, child.Id).OrderByDescending(x => x.StartDate).ToArray();
            }

            public void OnDestroy()
            {
            }

            private static int GetTypeText(int? type)
            {
                switch (type)
                {
                    case SleepEventType.SleepBreak:
                        return Resource.String.label_event_sleepBreak;

                    case SleepEventType.Food:
                        return Resource.String.label_event_food;

                    default:
                        return Resource.String.label_event;
                }
            }
        }
    }
}
