// Stand-in for Android itself (the system that runs an app), as far as DalleNo.Droid needs it: the manifest's launcher
// activity, activity lifecycles, broadcasts, started services, a home-screen widget and its alarms; the popup window
// that Rg.Plugins.Popup's Android half would open; the user's clicks, map taps and back key.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Appwidget;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Views;
using Android.Widget;
using Rg.Plugins.Popup.Events;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;

namespace AndroidHost
{
    /// <summary>
    /// Plays Android's part for one app: reads its manifest, starts the launcher activity and every activity asked for,
    /// moving them through their lifecycle (only the top one resumed, a noHistory one finished once covered); delivers
    /// broadcasts to the receivers they name or whose filters take them; runs started services; places a widget and
    /// sends its due alarms. The app's calls run on its main thread; what it asks from any thread is queued there.
    /// Runtime.Exit ends the app's activities, not this program. Writes a line for each activity, page, popup and widget shown,
    /// and lays the screen out when a page appears.
    /// </summary>
    public sealed class Phone : IDisposable
    {
        static readonly XNamespace A = "http://schemas.android.com/apk/res/android";
        readonly Assembly app;
        readonly XElement application;
        readonly TextWriter log;
        readonly List<Activity> stack = new List<Activity>(); // the back stack, top last
        readonly Dictionary<Activity, int> states = new Dictionary<Activity, int>(); // 1 created/stopped, 2 started/paused, 3 resumed
        readonly Dictionary<Type, Service> services = new Dictionary<Type, Service>();
        readonly Dictionary<AlarmManager.Alarm, long> nextAlarm = new Dictionary<AlarmManager.Alarm, long>();
        Xamarin.Forms.Application watched;
        ComponentName widgetProvider;
        RemoteViews widgetViews;
        AView widget;
        string widgetLine;
        int startId;

        public Phone(Assembly app, TextWriter log)
        {
            this.app = app;
            this.log = log;
            using var manifest = app.GetManifestResourceStream(app.GetManifestResourceNames().Single(n => n.EndsWith("AndroidManifest.xml")));
            application = XDocument.Load(manifest).Root.Element("application");
        }

        public static Context Context => Android.App.Application.Context;
        public Activity Top { get { lock (stack) return stack.LastOrDefault(); } }
        /// <summary>The widget as the home screen shows it.</summary>
        public RemoteViews Widget => widgetViews;

        static string Name(XElement e) => (string)e.Attribute(A + "name");
        XElement Declared(string kind, Intent intent) => application.Elements(kind).FirstOrDefault(e => Name(e) == intent.Component?.ClassName);
        bool Is(Activity a, string attribute, string value) => (string)Declared("activity", a.Intent)?.Attribute(A + attribute) == value;
        void Say(string line) { lock (log) log.WriteLine(line); }

        /// <summary>Boots: starts the app's main thread and takes its requests.</summary>
        public void Start()
        {
            MainThread.Start();
            Context.ActivityRequested += OnActivityRequested;
            Context.ServiceRequested += OnServiceRequested;
            Context.BroadcastSent += OnBroadcastSent;
            Activity.Finished += OnFinished;
            Java.Lang.Runtime.Exited += OnExit;
            PopupNavigation.Instance.Pushed += OnPopupPushed;
            PopupNavigation.Instance.Popped += OnPopupPopped;
        }

        /// <summary>The user starts the app from the launcher.</summary>
        public void Launch()
        {
            var launcher = application.Elements("activity").First(e => e.Descendants("category").Any(c => Name(c) == "android.intent.category.LAUNCHER"));
            OnActivityRequested(Context, new Intent(Context, app.GetType(Name(launcher))).SetAction(Intent.ActionMain));
        }

        /// <summary>Shuts down: the app's activities end, then its main thread and the work its services were given.</summary>
        public void Dispose()
        {
            OnExit(0);
            Context.ActivityRequested -= OnActivityRequested;
            Context.ServiceRequested -= OnServiceRequested;
            Context.BroadcastSent -= OnBroadcastSent;
            Activity.Finished -= OnFinished;
            Java.Lang.Runtime.Exited -= OnExit;
            PopupNavigation.Instance.Pushed -= OnPopupPushed;
            PopupNavigation.Instance.Popped -= OnPopupPopped;
            MainThread.Stop();
            foreach (var service in services.Values.OfType<IntentService>()) service.Work.Wait(20000);
        }

        void OnActivityRequested(Context from, Intent intent) => MainThread.Post(() =>
        {
            if (Declared("activity", intent) == null) { Say("intent: " + intent); return; }
            var top = Top;
            if (top?.GetType() == intent.ComponentType && Is(top, "launchMode", "singleTop")) return;
            var activity = (Activity)Activator.CreateInstance(intent.ComponentType);
            activity.Intent = intent;
            if (top != null) MoveTo(top, 2);
            lock (stack) stack.Add(activity);
            Say("activity: " + activity.GetType().Name);
            MoveTo(activity, 1);
            WatchPages();
            MoveTo(activity, 3);
            if (top == null) return;
            MoveTo(top, 1);
            if (Is(top, "noHistory", "true")) top.Finish();
        });

        void OnFinished(Activity activity) => MainThread.Post(() =>
        {
            bool top;
            lock (stack) { top = stack.LastOrDefault() == activity; if (!stack.Remove(activity)) return; }
            MoveTo(activity, 0);
            if (top && Top != null) MoveTo(Top, 3);
        });

        /// <summary>The process ends: its activities are destroyed, top first (an activity it asked for before still starts).</summary>
        void OnExit(int status)
        {
            List<Activity> ended;
            lock (stack) ended = stack.ToList();
            MainThread.Post(() =>
            {
                lock (stack) stack.RemoveAll(ended.Contains);
                foreach (var a in Enumerable.Reverse(ended).Where(states.ContainsKey)) MoveTo(a, 0);
                foreach (var d in Dialog.Showing) d.Dismiss();
            });
        }

        void MoveTo(Activity a, int state)
        {
            states.TryGetValue(a, out var s);
            while (s < state)
            {
                states[a] = ++s;
                if (s == 1) a.PerformCreate(null); else if (s == 2) a.PerformStart(); else a.PerformResume();
            }
            while (s > state)
            {
                states[a] = --s;
                if (s == 2) a.PerformPause(); else if (s == 1) a.PerformStop(); else a.PerformDestroy();
            }
            if (state == 0) states.Remove(a);
        }

        /// <summary>Writes a line for each page of the app's Application that appears (navigation pages aside).</summary>
        void WatchPages()
        {
            var current = Xamarin.Forms.Application.Current;
            if (current == null || current == watched) return;
            watched = current;
            current.PageAppearing += (s, page) => { if (!(page is Xamarin.Forms.NavigationPage)) { Say("page: " + page.GetType().Name); LayOut(); } };
        }

        /// <summary>Measures and places the top activity's views on the whole screen, as Android does before drawing it.</summary>
        void LayOut()
        {
            var (screen, m) = (Top?.Window.DecorView, Context.Resources.DisplayMetrics);
            screen?.Measure(AView.MeasureSpec.MakeMeasureSpec(m.WidthPixels, MeasureSpecMode.Exactly), AView.MeasureSpec.MakeMeasureSpec(m.HeightPixels, MeasureSpecMode.Exactly));
            screen?.Layout(0, 0, m.WidthPixels, m.HeightPixels);
        }

        void OnPopupPushed(object sender, PopupNavigationEventArgs e)
        {
            Top?.Window.DecorView.AddView(Platform.CreateRenderer(e.Page).View);
            Say("popup: " + e.Page.GetType().Name);
        }

        void OnPopupPopped(object sender, PopupNavigationEventArgs e)
        {
            var view = Platform.GetRenderer(e.Page)?.View;
            view?.Parent?.RemoveView(view);
            Platform.Dispose(e.Page);
        }

        void OnBroadcastSent(Context from, Intent intent) => Broadcast(intent);

        /// <summary>Delivers the intent to each receiver it names, or (naming none) whose filters hold its action, each time a new one.</summary>
        public void Broadcast(Intent intent) => MainThread.Post(() =>
        {
            foreach (var receiver in application.Elements("receiver"))
                if (intent.Component != null ? Name(receiver) == intent.Component.ClassName : receiver.Descendants("action").Any(a => Name(a) == intent.Action))
                    ((BroadcastReceiver)Activator.CreateInstance(app.GetType(Name(receiver)))).OnReceive(Context, intent);
        });

        /// <summary>Creates the service unless it runs, then hands it the intent; once an IntentService's work is done, the widget is read.</summary>
        void OnServiceRequested(Context from, Intent intent) => MainThread.Post(() =>
        {
            if (Declared("service", intent) == null) { Say("intent: " + intent); return; }
            if (!services.TryGetValue(intent.ComponentType, out var service) || service is IntentService { Work.IsCompleted: true })
            {
                services[intent.ComponentType] = service = (Service)Activator.CreateInstance(intent.ComponentType);
                service.OnCreate();
            }
            service.OnStartCommand(intent, 0, ++startId);
            if (service is IntentService worker) worker.Work.ContinueWith(_ => MainThread.Post(ShowWidget));
        });

        /// <summary>The user places the app's widget on the home screen: the first one enables the provider, each one is updated.</summary>
        public void PlaceWidget()
        {
            var receiver = application.Elements("receiver").First(r => r.Elements("meta-data").Any(m => Name(m) == "android.appwidget.provider"));
            var type = app.GetType(Name(receiver));
            var manager = AppWidgetManager.GetInstance(Context);
            widgetProvider = new ComponentName(Context, Name(receiver));
            var id = manager.GetAppWidgetIds(widgetProvider).Length + 1;
            manager.BindAppWidgetIdIfAllowed(id, widgetProvider);
            if (id == 1) Broadcast(new Intent(Context, type).SetAction(AppWidgetManager.ActionAppwidgetEnabled));
            Broadcast(new Intent(Context, type).SetAction(AppWidgetManager.ActionAppwidgetUpdate).PutExtra(AppWidgetManager.ExtraAppwidgetIds, new[] { id }));
        }

        void ShowWidget()
        {
            var views = widgetProvider == null ? null : AppWidgetManager.GetInstance(Context).GetViews(widgetProvider);
            if (views == null || views == widgetViews) return;
            widgetViews = views;
            widget = views.Apply(Context, null);
            var shown = "widget: " + Context.Resources.GetResourceEntryName(views.LayoutId) + " " + string.Join(" | ", views.Texts.Values);
            if (shown != widgetLine) Say(widgetLine = shown);
        }

        /// <summary>Sends each alarm that is due, and sets its next time one interval on.</summary>
        public void FireDueAlarms()
        {
            var now = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            foreach (var alarm in AlarmManager.Alarms)
            {
                lock (nextAlarm)
                {
                    var due = nextAlarm.TryGetValue(alarm, out var t) ? t : alarm.TriggerAtMillis;
                    if (due > now) continue;
                    nextAlarm[alarm] = due + alarm.IntervalMillis * ((now - due) / alarm.IntervalMillis + 1);
                }
                alarm.Operation.Send();
            }
        }

        /// <summary>One line of the user's input: click &lt;view id or image&gt;, tap &lt;latitude&gt; &lt;longitude&gt;, back.</summary>
        public void Command(string line)
        {
            var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 2 && w[0] == "click") MainThread.Post(() => { if (!Click(w[1])) Say("no view to click: " + w[1]); });
            else if (w.Length == 3 && w[0] == "tap" && double.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var latitude)
                && double.TryParse(w[2], NumberStyles.Float, CultureInfo.InvariantCulture, out var longitude)) MainThread.Post(() => TapMap(latitude, longitude));
            else if (w.Length == 1 && w[0] == "back") MainThread.Post(() => { if (Dialog.Showing.LastOrDefault() is Dialog d) d.OnBackPressed(); else Top?.OnBackPressed(); });
            else if (w.Length > 0) Say("commands: click <view id or image>, tap <latitude> <longitude>, back");
        }

        static IEnumerable<AView> All(AView v) => v is ViewGroup g ? Enumerable.Range(0, g.ChildCount).SelectMany(i => All(g.GetChildAt(i))).Prepend(v)
            : v == null ? Enumerable.Empty<AView>() : new[] { v };

        /// <summary>Clicks the view of that id, or the clickable image of that drawable, in the dialog on top, else in the
        /// top activity, else on the widget.</summary>
        public bool Click(string name)
        {
            var id = Context.Resources.GetIdentifier(name, "id", null);
            var roots = Dialog.Showing.Reverse().Select(d => (AView)d.Window.DecorView).Append(Top?.Window.DecorView).Append(widget);
            var view = roots.SelectMany(All).FirstOrDefault(v => id != 0 && v.Id == id || v.HasOnClickListeners && (v as ImageView)?.Drawable?.ResourceName == name);
            try { return view != null && view.PerformClick(); }
            catch (InvalidOperationException e) when (All(widget).Contains(view)) { Say("widget: " + e.Message); return true; } // the launcher's, not the app's
        }

        /// <summary>Taps the map of the top activity at that place.</summary>
        public void TapMap(double latitude, double longitude)
        {
            var map = All(Top?.Window.DecorView).OfType<MapView>().FirstOrDefault();
            map?.GetMapAsync(new MapReady(m => m.PerformMapClick(new LatLng(latitude, longitude))));
        }

        sealed class MapReady : IOnMapReadyCallback
        {
            readonly Action<GoogleMap> ready;
            public MapReady(Action<GoogleMap> ready) { this.ready = ready; }
            public void OnMapReady(GoogleMap googleMap) => ready(googleMap);
        }
    }
}
