// Stand-in for Android itself (the system that runs an app), as far as DalleNo.Droid needs it: the manifest's launcher
// activity, activity lifecycles, broadcasts, started services, a home-screen widget and its alarms, the end of the app's
// process; the popup window that Rg.Plugins.Popup's Android half would open; what the screen shows, and the user's
// clicks, long presses, typing, pickers, slider, side menu, map taps, drawing, back, home and launcher keys.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Xml.Linq;
using Android.App;
using Android.Appwidget;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Rg.Plugins.Popup.Events;
using Rg.Plugins.Popup.Services;
using Android.Support.V4.Widget;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;

namespace AndroidHost
{
    /// <summary>
    /// Plays Android's part for one app: reads its manifest, starts the launcher activity and every activity asked for,
    /// moving them through their lifecycle (only the top one resumed, a stopped one's instance state saved, a noHistory one
    /// finished once covered); delivers broadcasts to the receivers they name or whose filters take them; runs started
    /// services; places a widget and sends its due alarms. The app's calls run on its main thread; what it asks from any
    /// thread is queued there. Runtime.Exit ends the app's process where ExitProcess is set (the start command runs the
    /// app in a process of its own), else only its activities. Writes a line for each activity, page, popup and widget shown,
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
        readonly List<Intent> requested = new List<Intent>(); // activities asked for and not started yet

        public Phone(Assembly app, TextWriter log)
        {
            this.app = app;
            this.log = log;
            using var manifest = app.GetManifestResourceStream(app.GetManifestResourceNames().Single(n => n.EndsWith("AndroidManifest.xml")));
            application = XDocument.Load(manifest).Root.Element("application");
        }

        /// <summary>Ends the app's process (Runtime.Exit), given the phone's state for the app's next process (SaveState);
        /// unset, Runtime.Exit ends only the app's activities.</summary>
        public Action<string> ExitProcess { get; set; }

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
            Java.Lang.Runtime.Exited += OnRuntimeExit;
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
            Java.Lang.Runtime.Exited -= OnRuntimeExit;
            PopupNavigation.Instance.Pushed -= OnPopupPushed;
            PopupNavigation.Instance.Popped -= OnPopupPopped;
            MainThread.Stop();
            foreach (var service in services.Values.OfType<IntentService>()) service.Work.Wait(20000);
        }

        void OnActivityRequested(Context from, Intent intent)
        {
            lock (requested) requested.Add(intent);
            MainThread.Post(() => StartActivity(intent));
        }

        void StartActivity(Intent intent)
        {
            lock (requested) if (!requested.Remove(intent)) return; // the process that asked for it has ended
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
        }

        void OnFinished(Activity activity) => MainThread.Post(() =>
        {
            bool top;
            lock (stack) { top = stack.LastOrDefault() == activity; if (!stack.Remove(activity)) return; }
            MoveTo(activity, 0);
            if (top && Top != null) MoveTo(Top, 3);
        });

        /// <summary>The app's process ends: in a process of its own, at once, the activities it asked for left to start in the
        /// next one; else its activities are destroyed, top first (an activity it asked for before still starts).</summary>
        void OnRuntimeExit(int status)
        {
            List<Intent> asked;
            lock (requested) { asked = requested.ToList(); if (ExitProcess != null) requested.Clear(); }
            if (ExitProcess != null) ExitProcess(SaveState(asked)); else OnExit(status);
        }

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
                if (s == 1 && state == 1 && !a.IsFinishing) a.PerformSaveInstanceState(new Android.OS.Bundle()); // stopped, to come back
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
            var manager = AppWidgetManager.GetInstance(Context);
            var type = WidgetProvider();
            var id = manager.GetAppWidgetIds(widgetProvider).Length + 1;
            manager.BindAppWidgetIdIfAllowed(id, widgetProvider);
            if (id == 1) Broadcast(new Intent(Context, type).SetAction(AppWidgetManager.ActionAppwidgetEnabled));
            Broadcast(new Intent(Context, type).SetAction(AppWidgetManager.ActionAppwidgetUpdate).PutExtra(AppWidgetManager.ExtraAppwidgetIds, new[] { id }));
        }

        /// <summary>The receiver that provides the app's widget.</summary>
        Type WidgetProvider()
        {
            var receiver = application.Elements("receiver").First(r => r.Elements("meta-data").Any(m => Name(m) == "android.appwidget.provider"));
            widgetProvider = new ComponentName(Context, Name(receiver));
            return app.GetType(Name(receiver));
        }

        sealed record SavedIntent(string Component, string Action, Dictionary<string, string> Strings, Dictionary<string, int[]> IntArrays);
        sealed record SavedAlarm(AlarmType Type, long TriggerAtMillis, long IntervalMillis, int RequestCode, PendingIntentFlags Flags, bool Broadcast, SavedIntent Intent);
        sealed record SavedState(List<SavedIntent> Activities, int[] Widgets, List<SavedAlarm> Alarms);

        static SavedIntent Save(Intent intent)
        {
            var extras = intent.Extras;
            var keys = extras?.KeySet() ?? new List<string>();
            return new SavedIntent(intent.Component?.ClassName, intent.Action, keys.Where(k => extras.Get(k) is string).ToDictionary(k => k, k => extras.GetString(k)),
                keys.Where(k => extras.Get(k) is int[]).ToDictionary(k => k, k => extras.GetIntArray(k)));
        }

        Intent Load(SavedIntent saved)
        {
            var intent = (saved.Component == null ? new Intent() : new Intent(Context, app.GetType(saved.Component))).SetAction(saved.Action);
            foreach (var p in saved.Strings) intent.PutExtra(p.Key, p.Value);
            foreach (var p in saved.IntArrays) intent.PutExtra(p.Key, p.Value);
            return intent;
        }

        /// <summary>What of the phone outlives the app's process: the activities to start, the widgets placed, the alarms set.</summary>
        public string SaveState(IEnumerable<Intent> start) => JsonSerializer.Serialize(new SavedState(start.Select(Save).ToList(),
            widgetProvider == null ? new int[0] : AppWidgetManager.GetInstance(Context).GetAppWidgetIds(widgetProvider),
            AlarmManager.Alarms.Select(a => new SavedAlarm(a.Type, a.TriggerAtMillis, a.IntervalMillis, a.Operation.RequestCode, a.Operation.Flags, a.Operation.IsBroadcast, Save(a.Operation.Intent))).ToList()));

        /// <summary>A new process of the app (after SaveState): the widgets placed before are on the home screen again and
        /// updated by their provider, the alarms set before go on, and the activities asked for start.</summary>
        public void Restore(string state)
        {
            var saved = JsonSerializer.Deserialize<SavedState>(state);
            if (saved.Widgets.Length > 0)
            {
                var type = WidgetProvider();
                foreach (var id in saved.Widgets) AppWidgetManager.GetInstance(Context).BindAppWidgetIdIfAllowed(id, widgetProvider);
                Broadcast(new Intent(Context, type).SetAction(AppWidgetManager.ActionAppwidgetUpdate).PutExtra(AppWidgetManager.ExtraAppwidgetIds, saved.Widgets));
            }
            var alarms = (AlarmManager)Context.GetSystemService(Context.AlarmService);
            foreach (var a in saved.Alarms)
                alarms.SetInexactRepeating(a.Type, a.TriggerAtMillis, a.IntervalMillis, a.Broadcast ? PendingIntent.GetBroadcast(Context, a.RequestCode, Load(a.Intent), a.Flags)
                    : PendingIntent.GetActivity(Context, a.RequestCode, Load(a.Intent), a.Flags));
            foreach (var intent in saved.Activities) OnActivityRequested(Context, Load(intent));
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

        const string Commands = "commands: screen, click <id | image | text>, longclick <text>, type <text>, pick <item>, slide <value>, menu, " +
            "tap <latitude> <longitude>, draw <latitude> <longitude> <latitude> <longitude> [...], back, home, launch";

        /// <summary>One line of the user's input (Commands); each acts on what is shown now, on the app's main thread.</summary>
        public void Command(string line)
        {
            var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var rest = w.Length > 1 ? line.Trim().Substring(w[0].Length).Trim() : "";
            var numbers = w.Skip(1).Select(x => double.TryParse(x, NumberStyles.Float, CultureInfo.InvariantCulture, out var n) ? n : double.NaN).ToArray();
            bool places = numbers.Length >= 2 && numbers.Length % 2 == 0 && !numbers.Any(double.IsNaN);
            Action action = (w.FirstOrDefault(), rest != "") switch
            {
                ("screen", false) => Screen,
                ("click", true) => () => { if (!Click(rest)) Say("no view to click: " + rest); },
                ("longclick", true) => () => { if (!LongClick(rest)) Say("no view to long-click: " + rest); },
                ("type", true) => () => { if (!Type(rest)) Say("no text box shown"); },
                ("pick", true) => () => { if (!Shown().OfType<PickerRenderer>().Any(p => p.Select(rest))) Say("no picker shown holds " + rest); },
                ("slide", true) when numbers.Length == 1 && !double.IsNaN(numbers[0]) =>
                    () => { if (Shown().OfType<SliderRenderer>().FirstOrDefault() is SliderRenderer r) r.Element.Value = numbers[0]; else Say("no slider shown"); },
                ("menu", false) => () => Shown().OfType<DrawerLayout>().FirstOrDefault()?.OpenDrawer((int)GravityFlags.Left),
                ("tap", true) when places && numbers.Length == 2 => () => TapMap(numbers[0], numbers[1]),
                ("draw", true) when places && numbers.Length >= 4 =>
                    () => Draw(Enumerable.Range(0, numbers.Length / 2).Select(i => new LatLng(numbers[2 * i], numbers[2 * i + 1])).ToList()),
                ("back", false) => Back,
                ("home", false) => () => { if (Top != null) MoveTo(Top, 1); },
                ("launch", false) => () => { if (Top == null) Launch(); else MoveTo(Top, 3); },
                (null, _) => null,
                _ => () => Say(Commands),
            };
            if (action != null) MainThread.Post(action);
        }

        /// <summary>The back key: to the dialog on top, else to an open drawer (which closes), else to the top activity.</summary>
        void Back()
        {
            if (Dialog.Showing.LastOrDefault() is Dialog dialog) dialog.OnBackPressed();
            else if (Shown().OfType<DrawerLayout>().FirstOrDefault(d => d.IsDrawerOpen((int)GravityFlags.Left)) is DrawerLayout drawer) drawer.CloseDrawer((int)GravityFlags.Left);
            else Top?.OnBackPressed();
        }

        static IEnumerable<AView> All(AView v) => v is ViewGroup g ? Enumerable.Range(0, g.ChildCount).SelectMany(i => All(g.GetChildAt(i))).Prepend(v)
            : v == null ? Enumerable.Empty<AView>() : new[] { v };

        /// <summary>What is shown, top first, each with its views: while the app is in front (its top activity resumed) the
        /// dialogs, the drop-down of a text box, the top activity's popups and its content; then the widget on the home screen.</summary>
        IEnumerable<(string Name, AView Root)> Layers()
        {
            var inFront = Top != null && states.TryGetValue(Top, out var state) && state == 3;
            foreach (var dialog in Dialog.Showing.Reverse().Where(d => inFront)) yield return ("dialog", dialog.Window.DecorView);
            var decor = inFront ? Top.Window.DecorView : null;
            foreach (var box in Visible(decor).OfType<AutoCompleteTextView>().Where(b => b.IsPopupShowing)) yield return ("suggestions", box.DropDown);
            for (int i = (decor?.ChildCount ?? 0) - 1; i >= 0; i--) yield return (i == 0 ? Top.GetType().Name : "popup", decor.GetChildAt(i));
            if (widget != null) yield return ("widget", widget);
        }

        /// <summary>The view and the visible views in it, in reading order; an open drawer before the content under it.</summary>
        static IEnumerable<AView> Visible(AView v)
        {
            if (v == null || v.Visibility != ViewStates.Visible) return Enumerable.Empty<AView>();
            if (!(v is ViewGroup g)) return new[] { v };
            var children = Enumerable.Range(0, g.ChildCount).Select(g.GetChildAt);
            return (g is DrawerLayout ? children.Reverse() : children).SelectMany(Visible).Prepend(v);
        }

        IEnumerable<AView> Shown() => Layers().SelectMany(l => Visible(l.Root));

        /// <summary>The view shown with that id, image (drawable) or text (or line of text), top layer first.</summary>
        AView Find(string name)
        {
            var id = Context.Resources.GetIdentifier(name, "id", null);
            return Shown().FirstOrDefault(v => id != 0 && v.Id == id || Images(v).Contains(name, StringComparer.OrdinalIgnoreCase)
                || v is TextView t && t.Text.Split('\n').Select(l => l.Trim()).Append(t.Text).Contains(name));
        }

        /// <summary>The names of the drawables the view shows: an image view's, a text view's beside its text.</summary>
        static IEnumerable<string> Images(AView v) => (v is ImageView i ? new[] { i.Drawable } : (v as TextView)?.GetCompoundDrawables() ?? new Drawable[0])
            .Select(d => d?.ResourceName).Where(n => n != null);

        /// <summary>Clicks what shows that id, image or text: the touch goes to the first of it and its parents that takes a click,
        /// or that is a row of a list (the list's item click); the widget's clicks are the launcher's.</summary>
        public bool Click(string name)
        {
            for (var v = Find(name); v != null; v = v.Parent)
            {
                try { if (v.HasOnClickListeners) return v.PerformClick(); }
                catch (InvalidOperationException e) when (All(widget).Contains(v)) { Say("widget: " + e.Message); return true; } // the launcher's, not the app's
                if (v.Parent is AdapterView list)
                {
                    var position = Enumerable.Range(0, list.ChildCount).First(i => list.GetChildAt(i) == v);
                    return list.PerformItemClick(v, position, position);
                }
            }
            return false;
        }

        /// <summary>A long press on what shows that id, image or text: the first of it and its parents that takes one.</summary>
        bool LongClick(string name)
        {
            for (var v = Find(name); v != null; v = v.Parent) if (v.PerformLongClick()) return true;
            return false;
        }

        /// <summary>Enters the text into the text box shown (a picker's box aside), in place of what it held.</summary>
        bool Type(string text)
        {
            var box = Shown().OfType<EditText>().FirstOrDefault(e => !(e.Parent is PickerRenderer));
            if (box != null) box.Text = text;
            return box != null;
        }

        /// <summary>Prints what the screen shows, top layer first: the texts, text boxes [..], images (..), sliders and maps of
        /// the visible views; a list's row, a toolbar or a horizontal row of views on one line.</summary>
        void Screen()
        {
            var lines = new List<string> { "screen:" };
            foreach (var (name, root) in Layers())
            {
                var shown = Describe(root).Where(l => l != "").ToList();
                if (shown.Count > 0) lines.AddRange(shown.Select(l => "    " + l).Prepend("  " + name + ":"));
            }
            Say(string.Join(Environment.NewLine, lines));
        }

        static IEnumerable<string> Describe(AView v)
        {
            if (v == null || v.Visibility != ViewStates.Visible) yield break;
            var own = v switch
            {
                EditText box => "[" + (box.Text != "" ? box.Text : box.Hint) + "]",
                TextView text => string.Join(" ", Images(text).Select(n => "(" + n + ")").Concat(text.Text.Split('\n').Select(l => l.Trim())).Where(l => l != "")),
                ImageView image => image.Drawable?.ResourceName is string drawable ? "(" + drawable + ")" : null,
                SeekBar => $"<slider {(v.Parent as SliderRenderer)?.Element.Value:0.#}>",
                MapView map => MapShown(map),
                _ => null,
            };
            if (own != null) yield return own;
            if (!(v is ViewGroup g)) yield break;
            var children = Enumerable.Range(0, g.ChildCount).Select(g.GetChildAt);
            if (g is DrawerLayout) children = children.Reverse();
            if (g is AdapterView) foreach (var row in children) yield return string.Join("  ", Describe(row).Where(l => l != ""));
            else if (g is Android.Support.V7.Widget.Toolbar || g is LinearLayout { Orientation: Orientation.Horizontal }) yield return string.Join("  ", children.SelectMany(Describe).Where(l => l != ""));
            else foreach (var line in children.SelectMany(Describe)) yield return line;
        }

        static string MapShown(MapView view)
        {
            var map = (GoogleMap)typeof(MapView).GetField("map", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view);
            if (map == null) return "(map)";
            var at = map.CameraPosition;
            return "(map at " + PlaceText(at.Target) + FormattableString.Invariant($", zoom {at.Zoom:0.#})")
                + string.Concat(map.Markers.Select(m => " (marker at " + PlaceText(m.Position) + (string.IsNullOrEmpty(m.Title) ? "" : " " + m.Title) + ")"));
        }

        static string PlaceText(LatLng place) => FormattableString.Invariant($"{place.Latitude:0.00}, {place.Longitude:0.00}");

        /// <summary>Taps the map of the top activity at that place; at a marker's place as the screen shows it, on its pin.</summary>
        public void TapMap(double latitude, double longitude)
        {
            var map = All(Top?.Window.DecorView).OfType<MapView>().FirstOrDefault();
            var place = new LatLng(latitude, longitude);
            map?.GetMapAsync(new MapReady(m => m.PerformMapClick(m.Markers.LastOrDefault(k => PlaceText(k.Position) == PlaceText(place))?.Position ?? place)));
        }

        /// <summary>A finger on the view: the touch goes to it, then to its parents, until one takes it.</summary>
        static void Touch(AView v, MotionEventActions action)
        {
            for (; v != null; v = v.Parent) if (v.OnTouchEvent(MotionEvent.Obtain(0, 0, action, 0, 0, 0))) return;
        }

        /// <summary>Holds the map's left thumb, draws through the places (screen points of the map's projection) on whatever
        /// on top takes the finger, lifts it and lets the thumb go.</summary>
        void Draw(List<LatLng> places)
        {
            var thumb = Shown().FirstOrDefault(v => Images(v).Contains("ic_launcher_thumb_l"));
            var mapView = Shown().OfType<MapView>().FirstOrDefault();
            if (thumb == null || mapView == null) { Say("no map with a thumb to draw on"); return; }
            mapView.GetMapAsync(new MapReady(map =>
            {
                var points = places.Select(map.Projection.ToScreenLocation).ToList();
                Touch(thumb, MotionEventActions.Down);
                // Android gives the touch to the top view first: the views in reverse drawing order, each before its parent.
                static IEnumerable<AView> TopFirst(AView v) => v == null || v.Visibility != ViewStates.Visible ? Enumerable.Empty<AView>()
                    : v is ViewGroup g ? Enumerable.Range(0, g.ChildCount).Reverse().SelectMany(i => TopFirst(g.GetChildAt(i))).Append(v) : new[] { v };
                MotionEvent At(MotionEventActions action, Android.Graphics.Point p) => MotionEvent.Obtain(0, 0, action, p.X, p.Y, 0);
                var layer = TopFirst(Top.Window.DecorView.GetChildAt(0)).FirstOrDefault(v => v.OnTouchEvent(At(MotionEventActions.Down, points[0])));
                foreach (var p in points.Skip(1).SkipLast(1)) layer?.OnTouchEvent(At(MotionEventActions.Move, p));
                layer?.OnTouchEvent(At(MotionEventActions.Up, points[^1]));
                Touch(thumb, MotionEventActions.Up);
                if (layer == null) Say("nothing took the drawing");
            }));
        }

        sealed class MapReady : IOnMapReadyCallback
        {
            readonly Action<GoogleMap> ready;
            public MapReady(Action<GoogleMap> ready) { this.ready = ready; }
            public void OnMapReady(GoogleMap googleMap) => ready(googleMap);
        }
    }
}
