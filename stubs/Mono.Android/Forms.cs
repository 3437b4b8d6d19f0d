// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init, FormsAppCompatActivity, ViewRenderer, ExportRendererAttribute, over the real Xamarin.Forms core.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.StandIn;
using Xamarin.Forms.Internals;

namespace Android.StandIn
{
    /// <summary>An alert or action sheet the app showed, with the answer it got.</summary>
    public sealed class ShownAlert
    {
        internal ShownAlert(string title, string message, string[] buttons, object answer)
        {
            Title = title;
            Message = message;
            Buttons = buttons;
            Answer = answer;
        }

        public string Title { get; }

        public string Message { get; }

        public string[] Buttons { get; }

        /// <summary>bool for an alert, the chosen button text for an action sheet.</summary>
        public object Answer { get; }

        public override string ToString()
        {
            return $"{Title}: {Message} [{string.Join(" | ", Buttons.Where(b => b != null))}] -> {Answer}";
        }
    }

    /// <summary>
    /// The Forms side of the device: scripted dialog answers, the dialogs shown, the timers and the
    /// system theme. Without a scripted answer an alert answers false (cancel) and an action
    /// sheet answers its cancel button.
    /// </summary>
    public static class FormsHost
    {
        static FormsHost()
        {
            AndroidHost.Resetting += () =>
            {
                AlertAnswers.Clear();
                ActionSheetAnswers.Clear();
                Alerts.Clear();
                Timers.Clear();
                _theme = Xamarin.Forms.OSAppTheme.Light;
            };
        }

        /// <summary>Answers for the next DisplayAlert calls (true = accept).</summary>
        public static Queue<bool> AlertAnswers { get; } = new Queue<bool>();

        /// <summary>Button texts for the next DisplayActionSheet calls.</summary>
        public static Queue<string> ActionSheetAnswers { get; } = new Queue<string>();

        public static List<ShownAlert> Alerts { get; } = new List<ShownAlert>();

        /// <summary>Timers started with Device.StartTimer that have not stopped.</summary>
        public static List<(TimeSpan Interval, Func<bool> Callback)> Timers { get; } = new List<(TimeSpan, Func<bool>)>();

        /// <summary>The system theme (default Light); a change raises the app's RequestedThemeChanged.</summary>
        public static Xamarin.Forms.OSAppTheme RequestedTheme
        {
            get => _theme;
            set
            {
                if (_theme == value)
                    return;

                _theme = value;
                Xamarin.Forms.Application.Current?.TriggerThemeChanged(new Xamarin.Forms.AppThemeChangedEventArgs(value));
            }
        }

        private static Xamarin.Forms.OSAppTheme _theme = Xamarin.Forms.OSAppTheme.Light;

        /// <summary>Fires every timer once, as if its interval had passed; a timer returning false stops.</summary>
        public static void FireTimers()
        {
            foreach (var timer in Timers.ToList())
            {
                if (!timer.Callback())
                    Timers.Remove(timer);
            }
        }

        internal static void OnAlert(Xamarin.Forms.Page page, AlertArguments args)
        {
            var answer = AlertAnswers.Count > 0 ? AlertAnswers.Dequeue() : false;
            Alerts.Add(new ShownAlert(args.Title, args.Message, new[] { args.Accept, args.Cancel }, answer));
            args.SetResult(answer);
        }

        internal static void OnActionSheet(Xamarin.Forms.Page page, ActionSheetArguments args)
        {
            var answer = ActionSheetAnswers.Count > 0 ? ActionSheetAnswers.Dequeue() : args.Cancel;
            var buttons = new[] { args.Destruction }.Concat(args.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { args.Cancel }).ToArray();
            Alerts.Add(new ShownAlert(args.Title, null, buttons, answer));
            args.SetResult(answer);
        }
    }

    /// <summary>The host's IPlatformServices: everything runs on the calling thread.</summary>
    internal sealed class HostPlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => !Android.StandIn.MainLooper.IsMainThread;

        public Xamarin.Forms.OSAppTheme RequestedTheme => FormsHost.RequestedTheme;

        public string RuntimePlatform => Xamarin.Forms.Device.Android;

        public void BeginInvokeOnMainThread(Action action)
        {
            if (Android.StandIn.MainLooper.IsMainThread)
                action();
            else
                Android.StandIn.MainLooper.Post(action);
        }

        public Ticker CreateTicker()
        {
            return new ImmediateTicker();
        }

        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        public string GetHash(string input)
        {
            return GetMD5Hash(input);
        }

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        public double GetNamedSize(Xamarin.Forms.NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case Xamarin.Forms.NamedSize.Micro:
                    return 10;
                case Xamarin.Forms.NamedSize.Small:
                    return 14;
                case Xamarin.Forms.NamedSize.Medium:
                    return 17;
                case Xamarin.Forms.NamedSize.Large:
                    return 22;
                case Xamarin.Forms.NamedSize.Body:
                case Xamarin.Forms.NamedSize.Subtitle:
                    return 16;
                case Xamarin.Forms.NamedSize.Caption:
                    return 12;
                case Xamarin.Forms.NamedSize.Title:
                    return 24;
                default:
                    return 14;
            }
        }

        public Xamarin.Forms.Color GetNamedColor(string name)
        {
            // This always gives the default color, whereas the Android platform maps known Android
            // color names to colors.
            return Xamarin.Forms.Color.Default;
        }

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using (var client = new HttpClient())
            {
                var response = await client.GetAsync(uri, cancellationToken).ConfigureAwait(false);
                return await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
            }
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            throw new NotSupportedException("Isolated storage is not available on the stand-in device.");
        }

        public void OpenUriAction(Uri uri)
        {
            // This is only journaled; Xamarin.Forms on Android starts a view activity for the URI.
            AndroidHost.Journal.Add("open uri " + uri);
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            // This is only recorded: the callback runs only through FormsHost.FireTimers, while
            // Xamarin.Forms calls it after each interval.
            FormsHost.Timers.Add((interval, callback));
        }

        public void QuitApplication()
        {
            AndroidHost.CurrentActivity?.Finish();
        }

        public Xamarin.Forms.SizeRequest GetNativeSize(Xamarin.Forms.VisualElement view, double widthConstraint, double heightConstraint)
        {
            // This is always a zero size, where Xamarin.Forms measures the native view.
            return new Xamarin.Forms.SizeRequest(new Xamarin.Forms.Size(0, 0));
        }
    }

    /// <summary>A ticker the system never runs: animations complete at once.</summary>
    internal sealed class ImmediateTicker : Ticker
    {
        public override bool SystemEnabled => false;

        protected override void EnableTimer()
        {
        }

        protected override void DisableTimer()
        {
        }
    }

    /// <summary>The display as Forms sees it, from Android.Util.DisplayMetrics.</summary>
    internal sealed class HostDeviceInfo : DeviceInfo
    {
        public override Xamarin.Forms.Size PixelScreenSize => new Xamarin.Forms.Size(Android.Util.DisplayMetrics.DeviceWidthPixels, Android.Util.DisplayMetrics.DeviceHeightPixels);

        public override Xamarin.Forms.Size ScaledScreenSize => new Xamarin.Forms.Size(PixelScreenSize.Width / ScalingFactor, PixelScreenSize.Height / ScalingFactor);

        public override double ScalingFactor => Android.Util.DisplayMetrics.DeviceDensity;
    }

    /// <summary>The system styles (Device.Styles keys) with Android's text sizes.</summary>
    internal sealed class HostSystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            return new Xamarin.Forms.ResourceDictionary
            {
                [Xamarin.Forms.Device.Styles.TitleStyleKey] = LabelStyle(24),
                [Xamarin.Forms.Device.Styles.SubtitleStyleKey] = LabelStyle(16),
                [Xamarin.Forms.Device.Styles.BodyStyleKey] = LabelStyle(16),
                [Xamarin.Forms.Device.Styles.CaptionStyleKey] = LabelStyle(12),
                [Xamarin.Forms.Device.Styles.ListItemTextStyleKey] = LabelStyle(16),
                [Xamarin.Forms.Device.Styles.ListItemDetailTextStyleKey] = LabelStyle(14)
            };
        }

        private static Xamarin.Forms.Style LabelStyle(double fontSize)
        {
            return new Xamarin.Forms.Style(typeof(Xamarin.Forms.Label))
            {
                Setters = { new Xamarin.Forms.Setter { Property = Xamarin.Forms.Label.FontSizeProperty, Value = fontSize } }
            };
        }
    }
}

namespace Xamarin.Forms
{
    /// <summary>Starts Xamarin.Forms on the stand-in device.</summary>
    public static class Forms
    {
        private static readonly object _dialogSubscriber = new object();

        public static bool IsInitialized { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            // The activity and bundle are ignored in this stub, while Xamarin.Forms keeps the
            // activity as its context.
            Device.PlatformServices = new HostPlatformServices();
            Device.Info = new HostDeviceInfo();
            // The idiom is always Phone here; Xamarin.Forms picks Tablet or Phone from the
            // screen's smallest width.
            Device.SetIdiom(TargetIdiom.Phone);
            Ticker.SetDefault(new ImmediateTicker());
            DependencyService.Register<ISystemResourcesProvider, HostSystemResourcesProvider>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });

            MessagingCenter.Unsubscribe<Page, AlertArguments>(_dialogSubscriber, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(_dialogSubscriber, Page.ActionSheetSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(_dialogSubscriber, Page.AlertSignalName, FormsHost.OnAlert);
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(_dialogSubscriber, Page.ActionSheetSignalName, FormsHost.OnActionSheet);

            IsInitialized = true;
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// The activity that hosts a Forms application. It stands in for the renderers: pages are
    /// marked platform-enabled (so dialogs are delivered), the main page appears, Shell's current
    /// content is created, and the activity lifecycle drives Start/Sleep/Resume.
    /// </summary>
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        private Application _application;
        private bool _started;
        private bool _stopped;
        private bool _resumed;
        private Page _shownPage;

        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        protected void LoadApplication(Application application)
        {
            _application = application ?? throw new ArgumentNullException(nameof(application));
            Application.SetCurrentApplication(application);
            application.DescendantAdded += (sender, e) => Enable(e.Element);
            application.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage) && _resumed)
                    ShowMainPage();
            };
            Enable(application.MainPage);

            if (State == "Started" || State == "Resumed")
                Start();

            if (State == "Resumed")
            {
                _resumed = true;
                ShowMainPage();
            }
        }

        protected override void OnStart()
        {
            base.OnStart();

            if (_application == null)
                return;

            if (!_started)
                Start();
            else if (_stopped)
                _application.SendResume();

            _stopped = false;
        }

        /// <summary>The main page is shown (appears) once the activity is resumed, after the app's OnStart.</summary>
        protected override void OnResume()
        {
            base.OnResume();
            _resumed = true;

            if (_application != null)
                ShowMainPage();
        }

        protected override void OnPause()
        {
            base.OnPause();
            _resumed = false;
        }

        protected override void OnStop()
        {
            base.OnStop();
            _stopped = true;
            _application?.SendSleep();
        }

        /// <summary>Back goes to the Forms navigation first; when it does not handle it, the activity finishes.</summary>
        public override void OnBackPressed()
        {
            if (_application?.MainPage?.SendBackButtonPressed() == true)
                return;

            base.OnBackPressed();
        }

        private void Start()
        {
            _started = true;
            _application.SendStart();
        }

        /// <summary>Shows the current main page: it appears, and a Shell gets its current content created.</summary>
        private void ShowMainPage()
        {
            var page = _application.MainPage;

            if (page == _shownPage)
                return;

            if (_shownPage != null)
                ((IPageController)_shownPage).SendDisappearing();

            _shownPage = page;

            if (page == null)
                return;

            Enable(page);
            ((IPageController)page).SendAppearing();

            if (page is Shell shell)
            {
                shell.Navigated -= OnShellNavigated;
                shell.Navigated += OnShellNavigated;
                shell.PropertyChanged -= OnShellPropertyChanged;
                shell.PropertyChanged += OnShellPropertyChanged;
                CreateShellContent(shell);
            }
        }

        private void OnShellNavigated(object sender, ShellNavigatedEventArgs e)
        {
            CreateShellContent((Shell)sender);
        }

        /// <summary>
        /// Shell raises Navigated only once the new content appears, which needs its page: a tab
        /// switch is seen by its new CurrentState, as the renderer sees its new section.
        /// </summary>
        private void OnShellPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Shell.CurrentState))
                CreateShellContent((Shell)sender);
        }

        private static void CreateShellContent(Shell shell)
        {
            if (shell.CurrentItem?.CurrentItem?.CurrentItem is IShellContentController content)
                Enable(content.GetOrCreateContent());
        }

        /// <summary>Marks an element's pages platform-enabled, as their renderers would.</summary>
        private static void Enable(Element element)
        {
            if (element == null)
                return;

            if (element is Page page)
                page.IsPlatformEnabled = true;

            foreach (var child in element.LogicalChildren)
                Enable(child);
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    /// <summary>A renderer that pairs a Forms view with a native view; a host calls SetElement.</summary>
    public abstract class ViewRenderer<TView, TNativeView> : global::Android.Views.ViewGroup
        where TView : View
        where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }

        public TView Element { get; private set; }

        public TNativeView Control { get; private set; }

        public void SetElement(TView element)
        {
            var old = Element;
            Element = element;
            OnElementChanged(new ElementChangedEventArgs<TView>(old, element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
        }

        protected void SetNativeControl(TNativeView control)
        {
            // The control is only stored; the Xamarin.Forms renderer also adds it as its child
            // view.
            Control = control;
        }
    }
}
