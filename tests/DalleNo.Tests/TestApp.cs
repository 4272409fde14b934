using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using DalleNo.ExternalAPIs;
using DalleNo.Meteogram;
using DalleNo.Meteogram.UI;
using DalleNo.SharedKernel;
using DalleNo.SharedKernel.Generic;
using DalleNo.Subscriptions;
using DalleNo.ViewModel;
using DalleNo.Views;
using Microsoft.FSharp.Core;
using TinyIoC;
using Xamarin.Forms;
using XLabs.Ioc;
using XLabs.Ioc.TinyIOC;
using Xunit;
using MapViewModel = DalleNo.ViewModel.ViewModels.MapViewModel;

namespace DalleNo.Tests
{
    /// <summary>The phone's settings store, in memory.</summary>
    public class MemorySettings : ISettings
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>();
        public string GetStringValue(string key) => values.TryGetValue(key, out var v) ? v : "";
        public void SaveStringValue(string key, string value) => values[key] = value;
    }

    /// <summary>Stands for one of the device's services: records each call and answers with the value given for its name
    /// (a Func&lt;object[], object&gt; is called with the arguments), else with a default: a finished task, zero, false or null.</summary>
    public class Calls : DispatchProxy
    {
        readonly List<(string Name, object[] Args)> log = new List<(string, object[])>();
        Dictionary<string, object> answers;
        protected override object Invoke(MethodInfo m, object[] args)
        {
            lock (log) log.Add((m.Name, args));
            if (answers.TryGetValue(m.Name, out var a)) return a is Func<object[], object> f ? f(args) : a;
            var t = m.ReturnType;
            if (t == typeof(Task)) return Task.CompletedTask;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Task<>))
                return typeof(Task).GetMethod("FromResult").MakeGenericMethod(t.GetGenericArguments()[0]).Invoke(null, new object[] { null });
            return t.IsValueType && t != typeof(void) ? Activator.CreateInstance(t) : null;
        }
        public object[] Last(string name) { lock (log) return log.LastOrDefault(c => c.Name == name).Args; }
        public static T Of<T>(out Calls calls, params (string, object)[] answers)
        {
            T proxy = Create<T, Calls>();
            calls = (Calls)(object)proxy;
            calls.answers = answers.ToDictionary(a => a.Item1, a => a.Item2);
            return proxy;
        }
    }

    /// <summary>The app's services as MainActivity.SetIoC registers them and hands them to Resolver, the device's own ones
    /// recorded (a German phone in Germany, online, nothing bought); Start builds the App as MainActivity.OnCreate loads it.</summary>
    public sealed class TestApp : IDisposable
    {
        public readonly MemorySettings Settings = new MemorySettings();
        public readonly Calls Logger, Spinner, Ads, Popups, Share;
        public App App { get; private set; }

        public TestApp()
        {
            Seen(Application.Current);
            Forms.Init(null, null);
            var localize = Calls.Of<ILocalize>(out _, ("GetString", (Func<object[], object>)(a => a[0])),
                ("GetCurrentCultureInfo", new CultureInfo("de-DE")), ("GetTwoLetterISORegionName", "DE"));
            var online = Calls.Of<IConnectivity>(out _, ("IsOnline", true));
            var popups = Calls.Of<IEntryPopupLoader>(out Popups);
            var http = new ViewModel.HttpClientPool.HttpClientPool();
            var c = new TinyIoCContainer();
            c.Register<IHttpClientPool>(http);
            c.Register<ISettings>(Settings);
            c.Register(Calls.Of<IShareService>(out Share));
            c.Register(online);
            c.Register(Calls.Of<ISpinnerService>(out Spinner));
            c.Register(popups);
            c.Register(Calls.Of<IInAppBilling>(out _, ("GetPurchases", Task.FromResult<IReadOnlyList<Purchase>>(new Purchase[0]))));
            c.Register<INavigationService>(new WithInternetConnectionCheck(new NavigationService(online, popups, localize, http), online, popups, localize));
            c.Register(Calls.Of<IAdmobInterstitial>(out Ads));
            c.Register(localize);
            c.Register(Calls.Of<IUserExperienceLogger>(out Logger));
            c.Register(Calls.Of<ICurrentScreenLogger>(out _));
            Resolver.SetResolver(new TinyResolver(c));
        }

        // The app's pages take the phone's language once per process (DalleNo.Views.Localize): whichever test starts an
        // app first, the test process's phone is the German one.
        [ModuleInitializer]
        internal static void GermanPhone()
        {
            var c = new TinyIoCContainer();
            c.Register(Calls.Of<ILocalize>(out _, ("GetCurrentCultureInfo", new CultureInfo("de-DE"))));
            Resolver.SetResolver(new TinyResolver(c));
            RuntimeHelpers.RunClassConstructor(typeof(Localize).TypeHandle);
        }

        public App Start()
        {
            LocationOnCultureProvider.getResourceStreamFunc = name => typeof(AppState).Assembly.GetManifestResourceStream(name);
            Seen(App = new App());
            return App;
        }

        /// <summary>The view model of the page the app's navigation shows once it is T.</summary>
        public T Shown<T>()
        {
            var pages = (NavigationPage)App.MainPage;
            Assert.True(SpinWait.SpinUntil(() => pages.CurrentPage?.BindingContext is T, 20000));
            return (T)pages.CurrentPage.BindingContext;
        }

        /// <summary>Runs on the app's main thread, as the user's touches do, and waits for it.</summary>
        public static void OnMain(Action action)
        {
            using var done = new ManualResetEventSlim();
            Exception failed = null;
            Xamarin.Forms.Platform.Android.MainThread.Post(() => { try { action(); } catch (Exception e) { failed = e; } finally { done.Set(); } });
            Assert.True(done.Wait(20000));
            if (failed != null) throw failed;
        }

        /// <summary>The name popup as the user sees it: header, proposed name, OK and Cancel.</summary>
        public object[] NamePopup() => Popups.Last("ShowPopupFilledWithCancelCont");
        public void Ok(string name) => ((Action<string>)NamePopup()[2])(name);

        /// <summary>The view model MapView builds for the app's map: it listens on the content bus from the start, shown or not.</summary>
        public MapViewModel Map => (MapViewModel)typeof(MapView).GetField("viewModel", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(((NavigationPage)App.MainPage).RootPage);

        /// <summary>A new app process: the maps of the apps started so far first end preloading their pages on the thread
        /// pool (it resolves the app's services there), then the services are gone, for MainActivity to register anew.</summary>
        public static void NewProcess()
        {
            static object Field(object o, string name) => o?.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(o);
            Seen(Application.Current);
            lock (apps)
            {
                foreach (var map in apps.Select(a => ((a.MainPage as NavigationPage)?.RootPage as MapView)?.BindingContext as MapViewModel))
                    if (map?.NavigationService != null)
                        SpinWait.SpinUntil(() => Field(Field(map.NavigationService, "decoratee"), "meteogramView") != null, 20000);
                apps.Clear();
            }
            // What they left on the thread pool and the main thread (the slider agent, page preloads) ends too.
            int quiet = 0;
            SpinWait.SpinUntil(() =>
            {
                using var flushed = new ManualResetEventSlim();
                Xamarin.Forms.Platform.Android.MainThread.Post(flushed.Set);
                flushed.Wait(5000);
                Thread.Sleep(50);
                quiet = ThreadPool.PendingWorkItemCount == 0 ? quiet + 1 : 0;
                return quiet >= 6;
            }, 20000);
            Resolver.SetResolver(null);
        }
        static readonly List<Application> apps = new List<Application>();
        static void Seen(Application app) { if (app != null) lock (apps) if (!apps.Contains(app)) apps.Add(app); }

        // The app has one map: as App.OnSleep does, the one of a finished test stops listening.
        public void Dispose() { if (App != null) Map.Unsubscribe(); }

        public static readonly List<Coordinate> Route = new List<Coordinate> { new Coordinate(50.06, 19.94), new Coordinate(50.06, 21.0), new Coordinate(50.06, 22.0) };

        /// <summary>A forecast as the weather API gives it: the hour as the temperature, sunny from 6:00 to 20:00.</summary>
        public static WeatherRecord Forecast(Tuple<Coordinate, DateTime> at) =>
            new WeatherRecord(at.Item2, Temperature.NewTemperature(at.Item2.Hour, TemperatureUnit.Celsius), Pressure.NewPressure(1013), WindSpeed.NewWindSpeed(5, WindSpeedUnit.MeterPerSecond), "N", 113,
                new DayInformation(at.Item2.Date.AddHours(6), at.Item2.Date.AddHours(20)), new WeatherRecordDetails(Temperature.NewTemperature(at.Item2.Hour - 2, TemperatureUnit.Celsius), "Sunny", 10, 1.5, 5, 3));

        public static Result<WeatherRecord[], WorldWeatherOnlineAPI.Error> Success(IEnumerable<WeatherRecord> r) => Result<WeatherRecord[], WorldWeatherOnlineAPI.Error>.NewSuccess(r.ToArray());

        /// <summary>Route timed at 60 km/h from now and its meteogram rows over Forecast.</summary>
        public static (IEnumerable<Tuple<Coordinate, DateTime, double>> Path, List<WeatherEntryForUI> Rows) RouteForecast(bool miles = false)
        {
            var path = ((RoadPath.Path)(miles ? TrackMeteogramTemplateBuilder.buildInMiles(Route, DateTime.Now, 60) : TrackMeteogramTemplateBuilder.buildInKilometers(Route, DateTime.Now, 60))).Item1;
            var rows = ((Result<List<WeatherEntryForUI>, WorldWeatherOnlineAPI.Error>.Success)TrackMeteogramUIBuilder.buildFor(TemperatureUnit.Celsius, WindSpeedUnit.KilometerPerHour, miles ? SpeedUnit.Mile : SpeedUnit.Kilometer, path,
                FSharpFunc<IEnumerable<Tuple<Coordinate, DateTime>>, Result<WeatherRecord[], WorldWeatherOnlineAPI.Error>>.FromConverter(ps => Success(ps.Select(Forecast))))).Item;
            return (path, rows);
        }
    }

    /// <summary>Starts the stubs/WebApis stand-in server on a free loopback port and points DALLENO_API_BASE at it.</summary>
    public sealed class WebApisServer : IDisposable
    {
        readonly HttpListener listener;
        public WebApisServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener = WebApis.Server.Start(port);
            Environment.SetEnvironmentVariable(ApiBase.Variable, "http://127.0.0.1:" + port);
        }
        public void Dispose()
        {
            Environment.SetEnvironmentVariable(ApiBase.Variable, null);
            listener.Close();
        }
    }

    [CollectionDefinition("WebApis")]
    public class WebApisCollection : ICollectionFixture<WebApisServer> { }
}
