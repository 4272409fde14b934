// Stand-in for Android's API (Android.App, Android.Appwidget), written from the app's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public enum Result { Canceled = 0, FirstUser = 1, Ok = -1 }

    public class Application : ContextWrapper
    {
        static Context context;
        /// <summary>The application's context; the host sets it at start, else a plain application context.</summary>
        public static Context Context
        {
            get => LazyInitializer.EnsureInitialized(ref context, () => new Application());
            set => context = value;
        }
    }

    /// <summary>
    /// An activity. Android's lifecycle calls reach the protected On* methods through the public Perform* methods,
    /// which the host program calls. Its views live in Window.DecorView.
    /// </summary>
    public class Activity : ContextWrapper
    {
        Window window;
        public static event Action<Activity> Finished;

        public virtual Intent Intent { get; set; }
        public virtual Window Window => LazyInitializer.EnsureInitialized(ref window, () => new Window(this));
        public virtual LayoutInflater LayoutInflater => LayoutInflater.From(this);
        public virtual View CurrentFocus => Window.DecorView.FindFocus();
        public bool IsFinishing { get; private set; }

        public bool RequestWindowFeature(WindowFeatures featureId) => true;
        public virtual void SetContentView(View view) { Window.DecorView.RemoveAllViews(); Window.DecorView.AddView(view); }
        public virtual void SetContentView(int layoutResID) => SetContentView(LayoutInflater.Inflate(layoutResID, null));
        public T FindViewById<T>(int id) where T : View => Window.DecorView.FindViewById<T>(id);
        public virtual void Finish() { if (IsFinishing) return; IsFinishing = true; Finished?.Invoke(this); }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnSaveInstanceState(Bundle outState) { }
        protected virtual void OnRestoreInstanceState(Bundle savedInstanceState) { }
        public virtual void OnSaveInstanceState(Bundle outState, PersistableBundle outPersistentState) => OnSaveInstanceState(outState);
        public virtual void OnRestoreInstanceState(Bundle savedInstanceState, PersistableBundle persistentState) => OnRestoreInstanceState(savedInstanceState);
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual void OnConfigurationChanged(Android.Content.Res.Configuration newConfig) { }
        public virtual void OnBackPressed() => Finish();

        // Android's side of the lifecycle (the host calls these).
        public void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);
        public void PerformStart() => OnStart();
        public void PerformResume() => OnResume();
        public void PerformPause() => OnPause();
        public void PerformStop() => OnStop();
        public void PerformDestroy() => OnDestroy();
        public void PerformSaveInstanceState(Bundle outState) => OnSaveInstanceState(outState);
        public void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
    }

    /// <summary>A dialog; the ones showing are listed in Showing, so that they can be read and clicked.</summary>
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        static readonly List<Dialog> showing = new List<Dialog>();
        IDialogInterfaceOnCancelListener cancelListener;
        Window window;
        public Dialog(Context context) { Context = context; }
        public Dialog(Context context, int themeResId) : this(context) { }
        public static IReadOnlyList<Dialog> Showing { get { lock (showing) return showing.ToList(); } }
        public Context Context { get; }
        public bool Cancelable { get; private set; } = true;
        public bool CanceledOnTouchOutside { get; private set; }
        public virtual bool IsShowing { get; private set; }
        public virtual Window Window => LazyInitializer.EnsureInitialized(ref window, () => new Window(Context));
        public View ContentView => Window.DecorView.ChildCount > 0 ? Window.DecorView.GetChildAt(0) : null;
        public bool RequestWindowFeature(int featureId) => true;
        public string Title { get; private set; }
        public virtual void SetTitle(string title) => Title = title;
        public virtual void SetCancelable(bool flag) => Cancelable = flag;
        public virtual void SetCanceledOnTouchOutside(bool cancel) { CanceledOnTouchOutside = cancel; if (cancel) Cancelable = true; }
        public virtual void SetContentView(View view) { Window.DecorView.RemoveAllViews(); Window.DecorView.AddView(view); }
        public virtual void SetOnCancelListener(IDialogInterfaceOnCancelListener listener) => cancelListener = listener;
        public virtual void Show() { IsShowing = true; lock (showing) if (!showing.Contains(this)) showing.Add(this); }
        public virtual void Dismiss() { IsShowing = false; lock (showing) showing.Remove(this); }
        public virtual void Cancel() { if (IsShowing) cancelListener?.OnCancel(this); Dismiss(); }
        /// <summary>The back key: closes a cancelable dialog.</summary>
        public virtual void OnBackPressed() { if (Cancelable) Cancel(); }
    }

    [Flags] public enum PendingIntentFlags { OneShot = 0x40000000, NoCreate = 0x20000000, CancelCurrent = 0x10000000, UpdateCurrent = 0x8000000 }

    /// <summary>An intent to be sent later (by a widget click or an alarm): Send starts the activity or delivers the broadcast.</summary>
    public sealed class PendingIntent : Java.Lang.Object
    {
        readonly Context context;
        readonly bool broadcast;
        bool used;
        PendingIntent(Context context, int requestCode, Intent intent, PendingIntentFlags flags, bool broadcast)
        { this.context = context; RequestCode = requestCode; Intent = intent; Flags = flags; this.broadcast = broadcast; }
        public int RequestCode { get; }
        public Intent Intent { get; }
        public PendingIntentFlags Flags { get; }
        public bool IsBroadcast => broadcast;
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(context, requestCode, intent, flags, false);
        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(context, requestCode, intent, flags, true);
        public void Send()
        {
            if (used) throw new InvalidOperationException("PendingIntent was canceled (one shot, already sent)");
            used = Flags.HasFlag(PendingIntentFlags.OneShot);
            if (broadcast) context.SendBroadcast(Intent); else context.StartActivity(Intent);
        }
        public override bool Equals(object obj) =>
            obj is PendingIntent p && p.broadcast == broadcast && p.RequestCode == RequestCode && p.Intent.FilterEquals(Intent);
        public override int GetHashCode() => HashCode.Combine(broadcast, RequestCode, Intent.Action);
    }

    public enum AlarmType { RtcWakeup = 0, Rtc = 1, ElapsedRealtimeWakeup = 2, ElapsedRealtime = 3 }

    /// <summary>Keeps the alarms set; the host sends an alarm's operation when it is due.</summary>
    public sealed class AlarmManager : Java.Lang.Object
    {
        public sealed record Alarm(AlarmType Type, long TriggerAtMillis, long IntervalMillis, PendingIntent Operation);
        static readonly List<Alarm> alarms = new List<Alarm>();
        public static IReadOnlyList<Alarm> Alarms { get { lock (alarms) return alarms.ToList(); } }
        public void SetInexactRepeating(AlarmType type, long triggerAtMillis, long intervalMillis, PendingIntent operation)
        {
            lock (alarms) { alarms.RemoveAll(a => a.Operation.Equals(operation)); alarms.Add(new Alarm(type, triggerAtMillis, intervalMillis, operation)); }
        }
        public void Cancel(PendingIntent operation) { lock (alarms) alarms.RemoveAll(a => a.Operation.Equals(operation)); }
    }

    public enum StartCommandResult { NotSticky = 2, Sticky = 1, RedeliverIntent = 3 }
    [Flags] public enum StartCommandFlags { Redelivery = 1, Retry = 2 }

    public abstract class Service : ContextWrapper
    {
        public virtual void OnCreate() { }
        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
        public virtual void OnDestroy() { }
        public void StopSelf() => OnDestroy();
    }

    /// <summary>Handles each started intent in turn on a worker thread; Work completes when the queue is done.</summary>
    public abstract class IntentService : Service
    {
        readonly object queue = new object();
        int pending;
        public Task Work { get; private set; } = Task.CompletedTask;
        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            lock (queue)
            {
                pending++;
                Work = Work.ContinueWith(_ =>
                {
                    try { OnHandleIntent(intent); }
                    finally { lock (queue) if (--pending == 0) StopSelf(); }
                }, TaskScheduler.Default);
            }
            return StartCommandResult.NotSticky;
        }
        protected abstract void OnHandleIntent(Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; } = ScreenOrientation.Unspecified;
        public LaunchMode LaunchMode { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public string Name { get; set; }
        public string Label { get; set; }
    }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
    }
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class MetaDataAttribute : Attribute
    {
        public MetaDataAttribute(string name) { Name = name; }
        public string Name { get; }
        public string Resource { get; set; }
        public string Value { get; set; }
    }
}

namespace Android.Appwidget
{
    /// <summary>
    /// The home screen's widgets: the host places widgets (BindAppWidgetIdIfAllowed) and reads what the
    /// provider last set for them (GetViews).
    /// </summary>
    public sealed class AppWidgetManager : Java.Lang.Object
    {
        public const string ActionAppwidgetUpdate = "android.appwidget.action.APPWIDGET_UPDATE",
            ActionAppwidgetEnabled = "android.appwidget.action.APPWIDGET_ENABLED",
            ActionAppwidgetDisabled = "android.appwidget.action.APPWIDGET_DISABLED",
            ActionAppwidgetDeleted = "android.appwidget.action.APPWIDGET_DELETED",
            ExtraAppwidgetIds = "appWidgetIds";
        static readonly AppWidgetManager instance = new AppWidgetManager();
        readonly Dictionary<int, ComponentName> widgets = new Dictionary<int, ComponentName>();
        readonly Dictionary<ComponentName, Android.Widget.RemoteViews> views = new Dictionary<ComponentName, Android.Widget.RemoteViews>();
        public static AppWidgetManager GetInstance(Context context) => instance;
        public bool BindAppWidgetIdIfAllowed(int appWidgetId, ComponentName provider) { lock (widgets) widgets[appWidgetId] = provider; return true; }
        public int[] GetAppWidgetIds(ComponentName provider) { lock (widgets) return widgets.Where(w => w.Value.Equals(provider)).Select(w => w.Key).OrderBy(i => i).ToArray(); }
        public void UpdateAppWidget(ComponentName provider, Android.Widget.RemoteViews views) { lock (widgets) this.views[provider] = views; }
        public Android.Widget.RemoteViews GetViews(ComponentName provider) { lock (widgets) return views.TryGetValue(provider, out var v) ? v : null; }
    }

    /// <summary>Routes the widget broadcasts to OnUpdate, OnEnabled, OnDisabled and OnDeleted.</summary>
    public class AppWidgetProvider : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            var ids = intent.Extras?.GetIntArray(AppWidgetManager.ExtraAppwidgetIds);
            switch (intent.Action)
            {
                case AppWidgetManager.ActionAppwidgetUpdate: if (ids != null) OnUpdate(context, AppWidgetManager.GetInstance(context), ids); break;
                case AppWidgetManager.ActionAppwidgetEnabled: OnEnabled(context); break;
                case AppWidgetManager.ActionAppwidgetDisabled: OnDisabled(context); break;
                case AppWidgetManager.ActionAppwidgetDeleted: if (ids != null) OnDeleted(context, ids); break;
            }
        }
        public virtual void OnUpdate(Context context, AppWidgetManager appWidgetManager, int[] appWidgetIds) { }
        public virtual void OnEnabled(Context context) { }
        public virtual void OnDisabled(Context context) { }
        public virtual void OnDeleted(Context context, int[] appWidgetIds) { }
    }
}
