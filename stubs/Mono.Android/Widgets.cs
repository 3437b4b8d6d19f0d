// Stand-in for Mono.Android: Android.Appwidget, Android.Widget, Android.Views, Android.Text and Android.Graphics.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;

namespace Android.Appwidget
{
    /// <summary>A widget provider; <see cref="OnReceive"/> dispatches the widget broadcasts like Android.</summary>
    public abstract class AppWidgetProvider : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            // Only the update, deleted, enabled and disabled actions are dispatched. Android's
            // provider also handles the options-changed and restored broadcasts, which are ignored
            // here.
            switch (intent.Action)
            {
                case AppWidgetManager.ActionAppwidgetUpdate:
                    var ids = intent.GetIntArrayExtra(AppWidgetManager.ExtraAppwidgetIds);
                    if (ids != null && ids.Length > 0)
                        OnUpdate(context, AppWidgetManager.GetInstance(context), ids);
                    break;
                case AppWidgetManager.ActionAppwidgetDeleted:
                    if (intent.HasExtra(AppWidgetManager.ExtraAppwidgetId))
                        OnDeleted(context, new[] { intent.GetIntExtra(AppWidgetManager.ExtraAppwidgetId, 0) });
                    break;
                case AppWidgetManager.ActionAppwidgetEnabled:
                    OnEnabled(context);
                    break;
                case AppWidgetManager.ActionAppwidgetDisabled:
                    OnDisabled(context);
                    break;
            }
        }

        public virtual void OnUpdate(Context context, AppWidgetManager appWidgetManager, int[] appWidgetIds)
        {
        }

        public virtual void OnDeleted(Context context, int[] appWidgetIds)
        {
        }

        public virtual void OnEnabled(Context context)
        {
        }

        public virtual void OnDisabled(Context context)
        {
        }
    }

    /// <summary>
    /// The home screen: placed widget ids per provider, each widget's last RemoteViews, the
    /// data-changed notifications, pin requests and the rows of remote adapters.
    /// </summary>
    public sealed class AppWidgetManager : Java.Lang.Object
    {
        public const string ExtraAppwidgetIds = "appWidgetIds";
        public const string ExtraAppwidgetId = "appWidgetId";
        public const string ActionAppwidgetUpdate = "android.appwidget.action.APPWIDGET_UPDATE";
        public const string ActionAppwidgetDeleted = "android.appwidget.action.APPWIDGET_DELETED";
        public const string ActionAppwidgetEnabled = "android.appwidget.action.APPWIDGET_ENABLED";
        public const string ActionAppwidgetDisabled = "android.appwidget.action.APPWIDGET_DISABLED";

        private static AppWidgetManager _instance;
        private readonly List<(Intent Intent, Android.Widget.RemoteViewsService.IRemoteViewsFactory Factory)> _factories = new List<(Intent, Android.Widget.RemoteViewsService.IRemoteViewsFactory)>();
        private int _nextId = 1;

        internal static AppWidgetManager Instance => _instance ?? (_instance = new AppWidgetManager());

        /// <summary>The home screen, for a host.</summary>
        public static AppWidgetManager Current => Instance;

        /// <summary>Placed widget ids and their provider types.</summary>
        public Dictionary<int, Type> Widgets { get; } = new Dictionary<int, Type>();

        /// <summary>The last RemoteViews given to each widget.</summary>
        public Dictionary<int, Android.Widget.RemoteViews> Views { get; } = new Dictionary<int, Android.Widget.RemoteViews>();

        /// <summary>Each NotifyAppWidgetViewDataChanged call: widget id and view id.</summary>
        public List<(int WidgetId, int ViewId)> DataChanged { get; } = new List<(int, int)>();

        /// <summary>Rows (RemoteViews) each widget's remote adapter shows, per widget id and view id.</summary>
        public Dictionary<(int WidgetId, int ViewId), List<Android.Widget.RemoteViews>> AdapterRows { get; } = new Dictionary<(int, int), List<Android.Widget.RemoteViews>>();

        /// <summary>Providers the app asked to pin.</summary>
        public List<ComponentName> PinRequests { get; } = new List<ComponentName>();

        /// <summary>Whether the launcher supports pinning (host-settable, default true).</summary>
        public bool IsRequestPinAppWidgetSupported { get; set; } = true;

        internal static void Reset()
        {
            _instance = null;
        }

        public static AppWidgetManager GetInstance(Context context)
        {
            return Instance;
        }

        public int[] GetAppWidgetIds(ComponentName provider)
        {
            return Widgets.Where(w => w.Value == provider.Type).Select(w => w.Key).OrderBy(id => id).ToArray();
        }

        public void UpdateAppWidget(int appWidgetId, Android.Widget.RemoteViews views)
        {
            Views[appWidgetId] = views;

            foreach (var adapter in views.Adapters)
                Bind(appWidgetId, adapter.Key, adapter.Value, false);
        }

        public void NotifyAppWidgetViewDataChanged(int appWidgetId, int viewId)
        {
            // The rows are rebuilt at once on the calling thread; Android refreshes the collection
            // asynchronously.
            DataChanged.Add((appWidgetId, viewId));

            if (Views.TryGetValue(appWidgetId, out var views) && views.Adapters.TryGetValue(viewId, out var intent))
                Bind(appWidgetId, viewId, intent, true);
        }

        public bool RequestPinAppWidget(ComponentName provider, Bundle extras, PendingIntent successCallback)
        {
            if (!IsRequestPinAppWidgetSupported)
                return false;

            // The request is only recorded: no widget is placed and the success callback is never
            // sent, whereas Android's launcher may place it and then send the callback.
            PinRequests.Add(provider);
            return true;
        }

        /// <summary>
        /// Places a widget of a provider as the user would: sends ENABLED for the provider's first
        /// widget, then UPDATE for the new id. Returns the id.
        /// </summary>
        public int AddWidget(Type provider)
        {
            var id = _nextId++;
            var first = !Widgets.ContainsValue(provider);
            Widgets[id] = provider;

            if (first)
                Send(provider, new Intent().SetAction(ActionAppwidgetEnabled));

            Send(provider, new Intent().SetAction(ActionAppwidgetUpdate).PutExtra(ExtraAppwidgetIds, new[] { id }));
            return id;
        }

        /// <summary>Removes a widget: sends DELETED, and DISABLED when it was the provider's last.</summary>
        public void RemoveWidget(int appWidgetId)
        {
            if (!Widgets.TryGetValue(appWidgetId, out var provider))
                return;

            Widgets.Remove(appWidgetId);
            Views.Remove(appWidgetId);
            Send(provider, new Intent().SetAction(ActionAppwidgetDeleted).PutExtra(ExtraAppwidgetId, appWidgetId));

            if (!Widgets.ContainsValue(provider))
                Send(provider, new Intent().SetAction(ActionAppwidgetDisabled));
        }

        private static void Send(Type provider, Intent intent)
        {
            intent.Component = new ComponentName(Application.Context, Java.Lang.Class.FromType(provider));
            Application.Context.SendBroadcast(intent);
        }

        /// <summary>
        /// Binds a remote adapter. Factories are cached by the intent's filter (extras ignored), as
        /// RemoteViewsService does; a cached factory is refreshed only on a data-changed call.
        /// </summary>
        private void Bind(int widgetId, int viewId, Intent intent, bool dataChanged)
        {
            var type = intent.Component?.Type;

            if (type == null || !typeof(Android.Widget.RemoteViewsService).IsAssignableFrom(type))
                return;

            var cached = _factories.FirstOrDefault(f => f.Intent.FilterEquals(intent));
            var factory = cached.Factory;

            if (factory == null)
            {
                var service = (Android.Widget.RemoteViewsService)Activator.CreateInstance(type);
                factory = service.OnGetViewFactory(intent);
                _factories.Add((intent, factory));
                factory.OnCreate();
                dataChanged = true;
            }

            if (!dataChanged && AdapterRows.ContainsKey((widgetId, viewId)))
                return;

            factory.OnDataSetChanged();
            AdapterRows[(widgetId, viewId)] = Enumerable.Range(0, factory.Count).Select(factory.GetViewAt).ToList();
        }
    }
}

namespace Android.Widget
{
    /// <summary>Records what the app puts into a widget's views, per view id.</summary>
    public class RemoteViews : Java.Lang.Object
    {
        public RemoteViews(string packageName, int layoutId)
        {
            PackageName = packageName;
            LayoutId = layoutId;
        }

        public string PackageName { get; }

        public int LayoutId { get; }

        /// <summary>Texts per view id (a SpannableString keeps its spans).</summary>
        public Dictionary<int, Java.Lang.ICharSequence> Texts { get; } = new Dictionary<int, Java.Lang.ICharSequence>();

        public Dictionary<int, Android.Views.ViewStates> Visibility { get; } = new Dictionary<int, Android.Views.ViewStates>();

        public Dictionary<int, PendingIntent> Clicks { get; } = new Dictionary<int, PendingIntent>();

        public Dictionary<int, Intent> Adapters { get; } = new Dictionary<int, Intent>();

        /// <summary>The text of a view, or null.</summary>
        public string GetText(int viewId)
        {
            return Texts.TryGetValue(viewId, out var text) ? text.ToString() : null;
        }

        public void SetTextViewText(int viewId, string text)
        {
            Texts[viewId] = new Java.Lang.String(text);
        }

        public void SetTextViewText(int viewId, Java.Lang.ICharSequence text)
        {
            Texts[viewId] = text;
        }

        public void SetViewVisibility(int viewId, Android.Views.ViewStates visibility)
        {
            Visibility[viewId] = visibility;
        }

        public void SetOnClickPendingIntent(int viewId, PendingIntent pendingIntent)
        {
            Clicks[viewId] = pendingIntent;
        }

        public void SetRemoteAdapter(int viewId, Intent intent)
        {
            Adapters[viewId] = intent;
        }

        /// <summary>Taps a view: sends its click PendingIntent.</summary>
        public void Click(int viewId)
        {
            Clicks[viewId].Send();
        }
    }

    /// <summary>A service that gives a widget's collection view its rows.</summary>
    public abstract class RemoteViewsService : Service
    {
        public abstract IRemoteViewsFactory OnGetViewFactory(Intent intent);

        public interface IRemoteViewsFactory
        {
            int Count { get; }

            bool HasStableIds { get; }

            RemoteViews LoadingView { get; }

            int ViewTypeCount { get; }

            long GetItemId(int position);

            RemoteViews GetViewAt(int position);

            void OnCreate();

            void OnDataSetChanged();

            void OnDestroy();
        }
    }

    public class LinearLayout : Android.Views.ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }

        public new class LayoutParams : Android.Views.ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }
        }
    }
}

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        public Android.Content.Res.Resources Resources { get; } = new Android.Content.Res.Resources();
    }

    public class ViewGroup : View
    {
        public ViewGroup(Context context) : base(context)
        {
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }

            public int Height { get; set; }
        }
    }
}

namespace Android.Text
{
    public enum SpanTypes
    {
        InclusiveExclusive = 17,
        InclusiveInclusive = 18,
        ExclusiveExclusive = 33,
        ExclusiveInclusive = 34
    }

    /// <summary>A span set on a text.</summary>
    public sealed class Span
    {
        internal Span(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            What = what;
            Start = start;
            End = end;
            Flags = flags;
        }

        public Java.Lang.Object What { get; }

        public int Start { get; }

        public int End { get; }

        public SpanTypes Flags { get; }
    }

    /// <summary>Text with spans; bounds are checked as on Android.</summary>
    public class SpannableString : Java.Lang.Object, Java.Lang.ICharSequence
    {
        private readonly string _text;

        public SpannableString(string source)
        {
            _text = source ?? "";
        }

        public int Length() => _text.Length;

        public List<Span> Spans { get; } = new List<Span>();

        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            if (start < 0 || end > _text.Length || start > end)
                throw new Java.Lang.IndexOutOfBoundsException($"setSpan ({start} ... {end}) ends beyond length {_text.Length}");

            Spans.Add(new Span(what, start, end, flags));
        }

        public override string ToString()
        {
            return _text;
        }
    }
}

namespace Android.Text.Style
{
    public sealed class RelativeSizeSpan : Java.Lang.Object
    {
        public RelativeSizeSpan(float proportion)
        {
            SizeChange = proportion;
        }

        public float SizeChange { get; }
    }

    public sealed class StyleSpan : Java.Lang.Object
    {
        public StyleSpan(Android.Graphics.TypefaceStyle style)
        {
            Style = style;
        }

        public Android.Graphics.TypefaceStyle Style { get; }
    }
}

namespace Android.Graphics
{
    public enum TypefaceStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldItalic = 3
    }
}
