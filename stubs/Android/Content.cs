// Stand-in for Android's API (Android.Content and .PM/.Res, Android.Preferences, Android.OS, Android.Runtime, Android.Util, Android root), written from the app's calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using Android.Content.Res;
using Android.OS;

namespace Android
{
    public sealed class Resource
    {
        public sealed class Layout { public const int SimpleDropDownItem1Line = 17367050; }
    }
}

namespace Android.Content
{
    /// <summary>
    /// A context. Requests that Android itself would carry out (start an activity or a service, deliver a broadcast)
    /// are raised as the static events below, for the host program that plays Android's part.
    /// </summary>
    public abstract class Context : Java.Lang.Object
    {
        public const string AlarmService = "alarm", ConnectivityService = "connectivity", InputMethodService = "input_method",
            LocationService = "location", LayoutInflaterService = "layout_inflater";
        public static event Action<Context, Intent> ActivityRequested, ServiceRequested, BroadcastSent;
        static readonly Dictionary<string, Java.Lang.Object> services = new Dictionary<string, Java.Lang.Object>();

        public virtual Resources Resources => Resources.Current;
        public virtual AssetManager Assets => AssetManager.Instance;
        public virtual ContentResolver ContentResolver => ContentResolver.Instance;
        public virtual string PackageName => Resources.PackageName;
        public virtual Context ApplicationContext => Android.App.Application.Context;
        public virtual Java.Lang.Object GetSystemService(string name)
        {
            lock (services)
            {
                if (services.TryGetValue(name, out var s)) return s;
                Java.Lang.Object made = name switch
                {
                    AlarmService => new Android.App.AlarmManager(),
                    ConnectivityService => new Android.Net.ConnectivityManager(),
                    InputMethodService => new Android.Views.InputMethods.InputMethodManager(),
                    LocationService => new Android.Locations.LocationManager(),
                    _ => null,
                };
                if (made != null) services[name] = made;
                return made;
            }
        }
        public virtual void StartActivity(Intent intent) => ActivityRequested?.Invoke(this, intent);
        public void StartActivity(Type type) => StartActivity(new Intent(this, type));
        public virtual ComponentName StartService(Intent service) { ServiceRequested?.Invoke(this, service); return service.Component; }
        public virtual void SendBroadcast(Intent intent) => BroadcastSent?.Invoke(this, intent);
    }

    public class ContextWrapper : Context
    {
        readonly Context @base;
        public ContextWrapper() { }
        public ContextWrapper(Context @base) { this.@base = @base; }
        public virtual Context BaseContext => @base ?? this;
    }

    [Flags] public enum ActivityFlags { ClearTop = 0x4000000, NewTask = 0x10000000, SingleTop = 0x20000000, NoHistory = 0x40000000 }

    public sealed class ComponentName : Java.Lang.Object, IParcelable
    {
        public ComponentName(Context pkg, string cls) { PackageName = pkg?.PackageName; ClassName = cls; }
        public string PackageName { get; }
        public string ClassName { get; }
        public override bool Equals(object obj) => obj is ComponentName c && c.ClassName == ClassName;
        public override int GetHashCode() => ClassName?.GetHashCode() ?? 0;
        public override string ToString() => PackageName + "/" + ClassName;
    }

    public class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionSend = "android.intent.action.SEND", ActionChooser = "android.intent.action.CHOOSER",
            ActionMain = "android.intent.action.MAIN", ExtraStream = "android.intent.extra.STREAM",
            ExtraIntent = "android.intent.extra.INTENT", ExtraTitle = "android.intent.extra.TITLE";
        Bundle extras;
        public Intent() { }
        public Intent(string action) { Action = action; }
        /// <summary>An explicit intent for the given app class (activity, service or receiver).</summary>
        public Intent(Context packageContext, Type type)
        {
            ComponentType = type;
            Component = new ComponentName(packageContext, Java.Lang.Class.FromType(type).Name);
        }
        public virtual string Action { get; set; }
        public virtual string Type { get; private set; }
        public virtual ComponentName Component { get; }
        /// <summary>The class named by an explicit intent.</summary>
        public Type ComponentType { get; }
        public virtual ActivityFlags Flags { get; set; }
        public virtual Bundle Extras => extras == null ? null : new Bundle(extras);
        public virtual Intent SetAction(string action) { Action = action; return this; }
        public virtual Intent SetType(string type) { Type = type; return this; }
        public virtual Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public virtual Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        Intent Put(string name, object value) { (extras ??= new Bundle()).Put(name, value); return this; }
        public virtual Intent PutExtra(string name, string value) => Put(name, value);
        public virtual Intent PutExtra(string name, int[] value) => Put(name, value);
        public virtual Intent PutExtra(string name, IParcelable value) => Put(name, value);
        public virtual Intent PutExtras(Bundle extras) { (this.extras ??= new Bundle()).PutAll(extras); return this; }
        public virtual string GetStringExtra(string name) => extras?.GetString(name);
        public virtual Java.Lang.Object GetParcelableExtra(string name) => extras?.Get(name) as Java.Lang.Object;
        public static Intent CreateChooser(Intent target, string title) =>
            new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);
        /// <summary>Same action, MIME type and class: what makes two pending intents the same.</summary>
        public bool FilterEquals(Intent other) =>
            other != null && other.Action == Action && other.Type == Type && Equals(other.Component, Component);
        public override string ToString() => $"Intent {{ act={Action} cmp={Component?.ClassName} typ={Type} {extras} }}";
    }

    public interface IDialogInterface { void Cancel(); void Dismiss(); }
    public interface IDialogInterfaceOnCancelListener { void OnCancel(IDialogInterface dialog); }

    public interface ISharedPreferences : IDisposable
    {
        string GetString(string key, string defValue);
        bool Contains(string key);
        ISharedPreferencesEditor Edit();
    }
    public interface ISharedPreferencesEditor : IDisposable
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor Remove(string key);
        bool Commit();
    }

    /// <summary>Preferences kept in a JSON file (one per name) under the data folder.</summary>
    internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        static readonly object fileLock = new object();
        readonly string path;
        readonly Dictionary<string, string> values;
        public SharedPreferences(string name)
        {
            path = Path.Combine(Android.OS.Environment.DataDirectory, "shared_prefs", name + ".json");
            values = Read();
        }
        Dictionary<string, string> Read()
        {
            lock (fileLock)
                return File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
        }
        public string GetString(string key, string defValue) => values.TryGetValue(key, out var v) ? v : defValue;
        public bool Contains(string key) => values.ContainsKey(key);
        public ISharedPreferencesEditor Edit() => new Editor(this);

        sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly SharedPreferences prefs;
            readonly Dictionary<string, string> changes = new Dictionary<string, string>();
            public Editor(SharedPreferences prefs) { this.prefs = prefs; }
            public ISharedPreferencesEditor PutString(string key, string value) { changes[key] = value; return this; }
            public ISharedPreferencesEditor Remove(string key) { changes[key] = null; return this; }
            public bool Commit()
            {
                lock (fileLock)
                {
                    var current = prefs.Read();
                    foreach (var c in changes)
                    {
                        if (c.Value == null) current.Remove(c.Key); else current[c.Key] = c.Value;
                        if (c.Value == null) prefs.values.Remove(c.Key); else prefs.values[c.Key] = c.Value;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(prefs.path));
                    File.WriteAllText(prefs.path, JsonSerializer.Serialize(current));
                }
                return true;
            }
        }
    }

    /// <summary>The media store: inserted items are files under the data folder's "media" folder.</summary>
    public class ContentResolver : Java.Lang.Object
    {
        internal static readonly ContentResolver Instance = new ContentResolver();
        static int lastId;
        internal static readonly Dictionary<long, Android.Graphics.Bitmap> Images = new Dictionary<long, Android.Graphics.Bitmap>();
        static string FileOf(Android.Net.Uri uri) =>
            Path.Combine(Android.OS.Environment.DataDirectory, "media", uri.ToString().Replace("content://", "").Replace('/', '_'));
        public Android.Net.Uri Insert(Android.Net.Uri url, ContentValues values)
        {
            var uri = Android.Net.Uri.Parse(url + "/" + System.Threading.Interlocked.Increment(ref lastId));
            Directory.CreateDirectory(Path.GetDirectoryName(FileOf(uri)));
            File.WriteAllText(FileOf(uri) + ".json", JsonSerializer.Serialize(values.Values));
            return uri;
        }
        public Stream OpenOutputStream(Android.Net.Uri uri) => new MediaStream(FileOf(uri), ContentUris.ParseId(uri));
        public int Delete(Android.Net.Uri url, string where, string[] selectionArgs)
        {
            var file = FileOf(url);
            lock (Images) Images.Remove(ContentUris.ParseId(url));
            if (!File.Exists(file + ".json")) return 0;
            File.Delete(file + ".json");
            File.Delete(file);
            return 1;
        }
        /// <summary>The file behind a media item.</summary>
        public static string GetFilePath(Android.Net.Uri uri) => FileOf(uri);

        internal sealed class MediaStream : FileStream
        {
            public long Id { get; }
            public MediaStream(string path, long id) : base(path, FileMode.Create) { Id = id; }
        }
    }

    public sealed class ContentValues : Java.Lang.Object
    {
        internal readonly Dictionary<string, string> Values = new Dictionary<string, string>();
        public ContentValues() { }
        public ContentValues(int size) { }
        public void Put(string key, string value) => Values[key] = value;
        public void Put(string key, int value) => Values[key] = value.ToString();
    }

    public static class ContentUris
    {
        public static long ParseId(Android.Net.Uri contentUri) => long.TryParse(contentUri.ToString().Split('/').Last(), out var id) ? id : -1;
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public string Label { get; set; }
        public string Name { get; set; }
    }
}

namespace Android.Content.PM
{
    [Flags] public enum ConfigChanges { Locale = 4, Orientation = 128, ScreenSize = 1024 }
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1, Locked = 14 }
    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }
}

namespace Android.Content.Res
{
    public sealed class Configuration : Java.Lang.Object
    {
        public Configuration() { }
        public Configuration(Configuration o) { Locale = o.Locale; }
        public Java.Util.Locale Locale { get; set; } = Java.Util.Locale.Default;
    }

    public sealed class AssetManager : Java.Lang.Object
    {
        internal static readonly AssetManager Instance = new AssetManager();
    }

    /// <summary>
    /// The app's resources. Ids and names come from the app's Resource class (the one named by its
    /// [assembly: ResourceDesigner] attribute, or given to Register); files (layouts) from the resources
    /// embedded in that class's assembly.
    /// </summary>
    public sealed class Resources : Java.Lang.Object
    {
        internal static readonly Resources Current = new Resources();
        static readonly object sync = new object();
        static readonly Dictionary<(string type, string name), int> ids = new Dictionary<(string, string), int>();
        static readonly Dictionary<int, (string type, string name)> names = new Dictionary<int, (string, string)>();
        static Type designer;
        static int nextId = 0x7f0f0000;

        public Configuration Configuration { get; private set; } = new Configuration();
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();
        public void UpdateConfiguration(Configuration config, Android.Util.DisplayMetrics metrics) => Configuration = new Configuration(config);

        /// <summary>Reads the ids of an app's Resource class (nested classes Id, Layout, Drawable ... holding int fields).</summary>
        public static void Register(Type resourceClass)
        {
            lock (sync)
            {
                designer = resourceClass;
                foreach (var nested in resourceClass.GetNestedTypes())
                    foreach (var f in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                    {
                        var key = (nested.Name.ToLowerInvariant(), f.Name.ToLowerInvariant()); // Android's resource names are lower case
                        var id = (int)f.GetValue(null);
                        ids[key] = id;
                        names.TryAdd(id, key);
                    }
            }
        }
        static void EnsureRegistered()
        {
            if (designer != null) return;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetReferencedAssemblies().Any(n => n.Name == "Mono.Android")))
            {
                try
                {
                    var attr = asm.GetCustomAttribute<Android.Runtime.ResourceDesignerAttribute>();
                    var type = attr == null ? null : asm.GetType(attr.FullName);
                    if (type != null) { Register(type); return; }
                }
                catch (Exception) { } // an assembly whose attributes cannot be loaded holds no Resource class
            }
        }
        internal static string PackageName
        {
            get { EnsureRegistered(); return designer?.Namespace?.ToLowerInvariant() ?? "app"; }
        }
        /// <summary>The id of a resource; a name not in the Resource class gets a new id (as "@+id/name" does).</summary>
        internal static int IdOf(string type, string name, bool create)
        {
            lock (sync)
            {
                EnsureRegistered();
                name = name.ToLowerInvariant();
                if (ids.TryGetValue((type, name), out var id) || !create) return id;
                ids[(type, name)] = id = nextId++;
                names[id] = (type, name);
                return id;
            }
        }
        /// <summary>The name of a resource id, or null.</summary>
        internal static string NameOf(int id)
        {
            lock (sync) { EnsureRegistered(); return names.TryGetValue(id, out var n) ? n.name : null; }
        }
        /// <summary>The text of a resource file, e.g. ("layout", "main") for layout/main.xml (or .axml).</summary>
        internal static string ReadFile(string type, string name)
        {
            var asm = designer?.Assembly;
            var res = asm?.GetManifestResourceNames().FirstOrDefault(r => r.EndsWith($".{type}.{name}.xml", StringComparison.OrdinalIgnoreCase)
                || r.EndsWith($".{type}.{name}.axml", StringComparison.OrdinalIgnoreCase));
            if (res == null) throw new NotFoundException($"{type}/{name}");
            using var reader = new StreamReader(asm.GetManifestResourceStream(res));
            return reader.ReadToEnd();
        }

        public int GetIdentifier(string name, string defType, string defPackage) => IdOf(defType, name, false);
        public string GetResourceEntryName(int resid) => NameOf(resid) ?? throw new NotFoundException("Resource ID #0x" + resid.ToString("x"));
        public Android.Graphics.Drawables.Drawable GetDrawable(int id) =>
            new Android.Graphics.Drawables.BitmapDrawable((Android.Graphics.Bitmap)null) { ResourceId = id, ResourceName = NameOf(id) };

        public sealed class NotFoundException : Java.Lang.Throwable { public NotFoundException(string message) : base(message) { } }
    }
}

namespace Android.Preferences
{
    public static class PreferenceManager
    {
        public static Android.Content.ISharedPreferences GetDefaultSharedPreferences(Android.Content.Context context) =>
            new Android.Content.SharedPreferences(context.PackageName + "_preferences");
    }
}

namespace Android.OS
{
    public interface IBinder { }
    public interface IParcelable { }

    public class BaseBundle : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> Map = new Dictionary<string, object>();
        internal void Put(string key, object value) => Map[key] = value;
        public object Get(string key) => Map.TryGetValue(key, out var v) ? v : null;
        public ICollection<string> KeySet() => Map.Keys.ToList();
        public void PutString(string key, string value) => Put(key, value);
        public string GetString(string key) => Get(key) as string;
        public int[] GetIntArray(string key) => Get(key) as int[];
        public override string ToString() => "{" + string.Join(", ", Map.Select(p => p.Key + "=" + (p.Value is int[] a ? "[" + string.Join(",", a) + "]" : p.Value))) + "}";
    }
    public sealed class Bundle : BaseBundle
    {
        public Bundle() { }
        public Bundle(Bundle b) { PutAll(b); }
        public void PutAll(Bundle b) { foreach (var p in b.Map) Map[p.Key] = p.Value; }
    }
    public sealed class PersistableBundle : BaseBundle { }

    public enum BuildVersionCodes { Lollipop = 21, M = 23, N = 24, O = 26, P = 28 }
    public static class Build
    {
        public static class VERSION { public static BuildVersionCodes SdkInt => BuildVersionCodes.P; }
    }

    public static class Environment
    {
        /// <summary>The app's data folder (preferences, media, storage): env ANDROID_DATA_DIR, else "android-data" in the temp folder.</summary>
        public static string DataDirectory { get; set; } = System.Environment.GetEnvironmentVariable("ANDROID_DATA_DIR")
            ?? Path.Combine(Path.GetTempPath(), "android-data");
        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(Path.Combine(DataDirectory, "sdcard"));
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Constructor | AttributeTargets.Field)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { Name = name; }
        public string Name { get; }
    }
    /// <summary>Names the app's Resource class (as the generated Resource.designer.cs does).</summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName) { FullName = fullName; }
        public string FullName { get; }
        public bool IsApplication { get; set; }
    }

    public sealed class RaiseThrowableEventArgs : EventArgs
    {
        public RaiseThrowableEventArgs(Exception exception) { Exception = exception; }
        public Exception Exception { get; }
        public bool Handled { get; set; }
    }
    public static class AndroidEnvironment
    {
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;
    }
}

namespace Android.Util
{
    public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2 }
    public sealed class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; } = 1f;
        public float ScaledDensity { get; set; } = 1f;
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 1920;
    }
    public static class TypedValue
    {
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics) => unit switch
        {
            ComplexUnitType.Dip => value * metrics.Density,
            ComplexUnitType.Sp => value * metrics.ScaledDensity,
            _ => value,
        };
    }
}
