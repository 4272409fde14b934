// Stand-in for the run-time services that Forms.Init of Xamarin.Forms' Android platform installs for the Xamarin.Forms core:
// Device.PlatformServices (main-thread dispatch, timers, hashes, named sizes, "Android"), Device.Info and the system resources
// that every Application reads. The main thread is a single dedicated thread once MainThread.Start runs (the host does);
// before that, work for the main thread runs at once on the caller's thread.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>The app's main (UI) thread: a queue run in order on one thread, which also carries a SynchronizationContext.</summary>
    public static class MainThread
    {
        static BlockingCollection<Action> queue;
        static Thread thread;

        public static bool IsRunning => thread != null;
        public static bool IsCurrent => thread != null && Thread.CurrentThread == thread;

        public static void Post(Action action)
        {
            var q = queue;
            if (q != null)
                try { q.Add(action); return; }
                catch (InvalidOperationException) { } // the loop is stopping and takes no more work: it runs at once
            action();
        }

        public static void Start()
        {
            if (thread != null) return;
            var q = new BlockingCollection<Action>();
            thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new MainContext());
                foreach (var action in q.GetConsumingEnumerable()) action();
            }) { Name = "main", IsBackground = true };
            queue = q;
            thread.Start();
        }

        /// <summary>Runs what is queued, then ends the loop; work posted later runs at once again.</summary>
        public static void Stop()
        {
            var (q, t) = (queue, thread);
            if (t == null) return;
            q.CompleteAdding();
            if (Thread.CurrentThread != t) t.Join();
            (queue, thread) = (null, null);
        }

        sealed class MainContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => MainThread.Post(() => d(state));
            public override SynchronizationContext CreateCopy() => this;
        }
    }

    public sealed class PlatformServices : IPlatformServices
    {
        static readonly HttpClient http = new HttpClient();

        /// <summary>What Application.Quit does: the Android half of Forms.Init makes it finish the activity.</summary>
        internal static Action Quit = () => { };

        /// <summary>The addresses given to Device.OpenUri, in order (no browser runs here).</summary>
        public static ConcurrentQueue<Uri> OpenedUris { get; } = new ConcurrentQueue<Uri>();

        public bool IsInvokeRequired => MainThread.IsRunning && !MainThread.IsCurrent;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => MainThread.Post(action);
        public Ticker CreateTicker() => new FrameTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
        public Color GetNamedColor(string name) => Color.Default;
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => http.GetStreamAsync(uri, cancellationToken);
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("no isolated storage");
        public void OpenUriAction(Uri uri) => OpenedUris.Enqueue(uri);
        public void QuitApplication() => Quit();

        /// <summary>Text sizes in scaled pixels, as Android's default text appearances give them.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 18, NamedSize.Large => 22,
            NamedSize.Caption => 12, NamedSize.Title => 24, NamedSize.Subtitle => 16, NamedSize.Header => 96,
            _ => 14,
        };

        /// <summary>Without native views to measure, an element is as large as it asks to be.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest(new Size(Math.Max(0, view.WidthRequest), Math.Max(0, view.HeightRequest)));

        /// <summary>Calls back on the main thread after each interval for as long as the callback returns true.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => MainThread.Post(() =>
            {
                if (callback()) timer.Change(interval, Timeout.InfiniteTimeSpan); else timer.Dispose();
            }));
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        /// <summary>Animation frames every 16 ms on the main thread.</summary>
        sealed class FrameTicker : Ticker
        {
            Timer timer;
            protected override void EnableTimer() => timer = new Timer(_ => MainThread.Post(() => SendSignals()), null, 16, 16);
            protected override void DisableTimer() { timer?.Dispose(); timer = null; }
        }
    }

    /// <summary>The screen: its size in pixels and its density (pixels per device-independent unit).</summary>
    public sealed class AndroidDeviceInfo : DeviceInfo
    {
        public AndroidDeviceInfo(int widthPixels, int heightPixels, double density)
        {
            PixelScreenSize = new Size(widthPixels, heightPixels);
            ScalingFactor = density;
            ScaledScreenSize = new Size(widthPixels / density, heightPixels / density);
        }
        public override Size PixelScreenSize { get; }
        public override Size ScaledScreenSize { get; }
        public override double ScalingFactor { get; }
    }

    /// <summary>The platform's own resources that an Application merges under its own: none here.</summary>
    public sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}

namespace Xamarin.Forms
{
    public static partial class Forms
    {
        static bool runtimeInstalled;

        static void InstallRuntime(DeviceInfo info)
        {
            if (runtimeInstalled) return;
            Device.PlatformServices = new Platform.Android.PlatformServices();
            Device.Info = info;
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlags(Array.Empty<string>());
            DependencyService.Register<ISystemResourcesProvider, Platform.Android.SystemResourcesProvider>();
            runtimeInstalled = true;
        }
    }
}
