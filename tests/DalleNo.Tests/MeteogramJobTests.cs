using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using DalleNo.ExternalAPIs;
using DalleNo.Meteogram;
using DalleNo.Meteogram.UI;
using DalleNo.SharedKernel;
using DalleNo.SharedKernel.Generic;
using DalleNo.ViewModel;
using DalleNo.ViewModel.Dialogs;
using DalleNo.ViewModel.PointMeteogram;
using DalleNo.Widget;
using Microsoft.FSharp.Core;
using TinyIoC;
using Xamarin.Forms;
using XLabs.Ioc;
using XLabs.Ioc.TinyIOC;
using Xunit;
using Meteogram2 = DalleNo.ViewModel.MeteogramViewModel.Meteogram2;
using MapViewModel = DalleNo.ViewModel.ViewModels.MapViewModel;
using Kernel = DalleNo.SharedKernel.Generic.Settings.SettingsRepository;

namespace DalleNo.Tests
{
    /// <summary>The map's dialogs (forecast, track mode) and the route meteogram, through their own commands, over the web API stand-in.</summary>
    [Collection("WebApis")]
    public class MeteogramJobTests : IDisposable
    {
        /// <summary>Stands for one of the app's platform services: records each call and answers with a default or the given value.</summary>
        public class Calls : DispatchProxy
        {
            readonly List<(string Name, object[] Args)> log = new List<(string, object[])>();
            internal Dictionary<string, object> answers = new Dictionary<string, object>();
            protected override object Invoke(MethodInfo m, object[] args)
            {
                lock (log) log.Add((m.Name, args));
                if (answers.TryGetValue(m.Name, out var a)) return a;
                return m.ReturnType == typeof(Task) ? Task.CompletedTask : m.ReturnType.IsValueType && m.ReturnType != typeof(void) ? Activator.CreateInstance(m.ReturnType) : null;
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

        class MemorySettings : ISettings
        {
            readonly Dictionary<string, string> values = new Dictionary<string, string>();
            public string GetStringValue(string key) => values.TryGetValue(key, out var v) ? v : "";
            public void SaveStringValue(string key, string value) => values[key] = value;
        }

        class KeyLocalize : ILocalize
        {
            public string GetString(string key) => key;
            public CultureInfo GetCurrentCultureInfo() => CultureInfo.InvariantCulture;
            public CultureInfo GetDeviceCultureInfo() => CultureInfo.InvariantCulture;
            public string GetTwoLetterISORegionName() => "PL";
            public void SetLocale(string country) { }
        }

        /// <summary>Stands for 009's NavigationService: builds the meteogram view model it would show, as it does, and hands it over.</summary>
        class Navigation : INavigationService
        {
            internal readonly TaskCompletionSource<object> Shown = new TaskCompletionSource<object>();
            public Task NavigateToMeteogramView(List<Coordinate> points, AppState appState, string name, CancellationToken token) =>
                Task.Run(() => Shown.SetResult(Route(appState, points)));
            public Task NavigateToPointMeteogramView(Coordinate point, AppState appState, string name, CancellationToken token) => Task.Run(() =>
            {
                var rows = PointMeteogramUIBuilder.buildFor(point, appState.TempUnit, appState.WindSpeedUnit,
                    WorldWeatherOnlineAPI.createProviderForOnePlace(SettingsRepository.getLanguage(""), Http.Get().GetStringAsync), DateTime.Now);
                Shown.SetResult(new PointMeteogramViewModel(((Result<List<PointWeatherEntryForUI>, WorldWeatherOnlineAPI.Error>.Success)rows).Item,
                    point, appState.TempUnit, appState.WindSpeedUnit, appState.Name, FSharpOption<string>.None, appState.Premium));
            });
            public void PreloadMeteogramView() { }
            public Task NavigateToMeteogramViewWithVM(object vm) => Task.CompletedTask;
            public Task NavigateToMeteogramViewWithoutBuildingPath(IEnumerable<Tuple<Coordinate, DateTime, double>> p, AppState a, string n, RoadPath r, CancellationToken t) => Task.CompletedTask;
            public Task NavigateToPointMeteogramView_iOS(Coordinate c, AppState a, string n, CancellationToken t) => Task.CompletedTask;
            public Task NavigateToMeteogramViewWithoutBuildingPath_i0S(IEnumerable<Tuple<Coordinate, DateTime, double>> p, AppState a, string n, RoadPath r, CancellationToken t) => Task.CompletedTask;
        }

        /// <summary>The renderer's projection, here screen x, y read as longitude, latitude.</summary>
        class Projection : ViewModel.ViewModels.IScreenCoordsToLocationConverter
        {
            public List<Coordinate> Convert(List<Point> points) => points.Select(p => new Coordinate(p.Y, p.X)).ToList();
        }

        static IHttpClientPool Http => Resolver.Resolve<IHttpClientPool>();
        static readonly Coordinate Krakow = new Coordinate(50.0647, 19.945), Madrid = new Coordinate(40.4168, -3.7038);
        static readonly List<Coordinate> Flight = new List<Coordinate> { Krakow, new Coordinate(48.1351, 11.582), Madrid };
        readonly MemorySettings settings = new MemorySettings();
        readonly Calls logger, spinner, ads, popups;
        readonly Navigation navigation = new Navigation();
        MapViewModel map;

        // As MainActivity does: Forms started, the services registered and handed to Resolver.
        public MeteogramJobTests()
        {
            Forms.Init(null, null);
            var ioc = new TinyIoCContainer();
            ioc.Register<ISettings>(settings);
            ioc.Register<ILocalize>(new KeyLocalize());
            ioc.Register<IHttpClientPool>(new ViewModel.HttpClientPool.HttpClientPool());
            ioc.Register<INavigationService>(navigation);
            ioc.Register(Calls.Of<IConnectivity>(out _, ("IsOnline", true)));
            ioc.Register(Calls.Of<ICurrentScreenLogger>(out _));
            ioc.Register(Calls.Of<IShareService>(out _));
            ioc.Register(Calls.Of<IUserExperienceLogger>(out logger));
            ioc.Register(Calls.Of<ISpinnerService>(out spinner));
            ioc.Register(Calls.Of<IAdmobInterstitial>(out ads));
            ioc.Register(Calls.Of<IEntryPopupLoader>(out popups));
            Resolver.SetResolver(new TinyResolver(ioc));
        }

        // The app has one map: the one of a finished test stops listening on the content bus.
        public void Dispose() => map?.Unsubscribe();

        // As MapView builds its view model and hands it the map's own services.
        MapViewModel Map(bool premium)
        {
            map = new MapViewModel(settings, Resolver.Resolve<IUserExperienceLogger>());
            map.MapController = Calls.Of<IMapController>(out _);
            map.EraseDrawingListener = Calls.Of<IEraseDrawingListener>(out _);
            map.ScreenCoordsToLocationConverter = new Projection();
            map.NavigationService = navigation;
            map.Settings.AppState.Premium = premium;
            map.Settings.AppState.CurrentSpeed = 800; // a plane, as the track mode slider leaves it
            return map;
        }

        // As NavigationService.NavigateToMeteogramView builds the route meteogram: posted form and GET through the client pool.
        static Meteogram2 Route(AppState appState, IEnumerable<Coordinate> points)
        {
            var made = Meteogram2.From(async form => await (await Http.Get().PostAsync("https://api.worldweatheronline.com/premium/v1/weather.ashx",
                    new FormUrlEncodedContent(form.Select(t => new KeyValuePair<string, string>(t.Item1, t.Item2))))).Content.ReadAsStringAsync(),
                Http.Get().GetStringAsync, appState, points, FSharpOption<string>.None);
            return ((Result<Tuple<Meteogram2, IEnumerable<Tuple<Coordinate, DateTime, double>>>, MeteogramViewModel.MeteogramCreationError>.Success)made).Item.Item1;
        }

        Meteogram2 Route(bool premium)
        {
            var appState = new AppState(settings) { Premium = premium, CurrentSpeed = 800 };
            var vm = Route(appState, Flight);
            vm.Settings = settings;
            return vm;
        }

        T Shown<T>() { Assert.True(navigation.Shown.Task.Wait(20000)); return Assert.IsType<T>(navigation.Shown.Task.Result); }

        static IEnumerable<string> Temperatures(Meteogram2 vm) => vm.Weather.Select(w => w.Temperature.TemperatureText);

        void Await(Calls calls, string name) => Assert.True(SpinWait.SpinUntil(() => calls.Last(name) != null, 20000));

        [Fact]
        public void DrawnRouteOpensItsMeteogramAfterTheAdForFreeUsers()
        {
            var map = Map(false);
            ((ViewModel.ViewModels.IDrawingFinishedListener)map).DrawingFinished(Flight.Select(c => new Point(c.Longitude, c.Latitude)).ToList());
            var dialog = Assert.IsType<ShowForecastDialog>(map.DalleNoContent);
            ((ShowForecastDialogViewModel)dialog.BindingContext).ShowForecastCommand.Execute(null);

            var meteogram = Shown<Meteogram2>();
            Assert.NotEmpty(meteogram.Weather);
            Assert.NotNull(ads.Last("DisplayTrackMeteogramAd"));
            Await(logger, "TrackMeteogramDisplayed");
            Assert.Equal(Flight.Select(c => string.Format(CultureInfo.InvariantCulture, "{0:F6},{1:F6}", c.Latitude, c.Longitude)), (string[])logger.Last("TrackMeteogramDisplayed")[0]);
            Assert.Null(map.DalleNoContent);
        }

        [Fact]
        public void TappedPlaceOpensItsMeteogramWithoutAdForPremiumUsers()
        {
            var map = Map(true);
            map.CurrentPosition = Madrid;
            map.ShowPointForecastCommand.Execute(null);
            var dialog = Assert.IsType<ShowForecastDialog>(map.DalleNoContent);
            ((ShowForecastDialogViewModel)dialog.BindingContext).ShowForecastCommand.Execute(null);

            Assert.NotEmpty(Shown<PointMeteogramViewModel>().Weather);
            Await(spinner, "HideSpinner");
            Assert.Null(ads.Last("DisplayPointMeteogramAd"));
            Assert.NotNull(logger.Last("PointMeteogramDisplayed"));
        }

        [Fact]
        public void TrackModeDialogSetsModeAndSpeed()
        {
            var map = Map(false);
            map.ShowTrackModeCommand.Execute(null);
            var dialog = Assert.IsType<ShowTrackModeDialog>(map.DalleNoContent);
            var vm = (ShowTrackModeDialogViewModel)dialog.BindingContext;
            // The slider agent updates the slider on the main thread; the user's move comes after that.
            var slider = dialog.FindByName<Slider>("slider");
            Xamarin.Forms.Platform.Android.MainThread.Start();
            try
            {
                vm.HandleBikeIconsCommand.Execute(null);
                Assert.True(SpinWait.SpinUntil(() => slider.Maximum == vm.AppState.SpeedMaximum, 5000));
                Xamarin.Forms.Platform.Android.MainThread.Post(() => slider.Value = 42);
            }
            finally { Xamarin.Forms.Platform.Android.MainThread.Stop(); }
            Assert.Equal((false, true, false, false), (vm.StepSelected, vm.BikeSelected, vm.CarSelected, vm.PlaneSelected));
            Assert.Equal("ic_menu_bike.png", vm.AppState.TrackModeIcon);
            Assert.True(Kernel.getTrackMode(settings).IsBike);
            Assert.Equal(42, vm.AppState.CurrentSpeed);
            Assert.Equal(42, Kernel.getSpeed(settings));
            vm.CloseTrackModeDialogCommand.Execute(null);
            Assert.Null(map.DalleNoContent);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void RefreshFetchesTheRouteAgainAfterTheAdForFreeUsers(bool premium)
        {
            var vm = Route(premium);
            var shown = vm.Weather;
            vm.RefreshMeteogramCommand.Execute(null);
            Await(spinner, "HideSpinner");
            Assert.Equal(!premium, ads.Last("DisplayRefreshTrackMeteogramAd") != null);
            Assert.NotSame(shown, vm.Weather);
            Assert.Equal(Temperatures(Route(premium)), Temperatures(vm));
        }

        [Fact]
        public void ReverseGivesTheForecastForTheWayBack()
        {
            var vm = Route(true);
            vm.ReverseMeteogramCommand.Execute(null);
            Await(spinner, "HideSpinner");
            var back = Route(new AppState(settings) { CurrentSpeed = 800 }, Enumerable.Reverse(Flight));
            Assert.Equal(Temperatures(back), Temperatures(vm));
            Assert.NotEqual(Temperatures(Route(true)), Temperatures(vm));
            Assert.NotNull(logger.Last("MeteogramReversed"));
        }

        [Fact]
        public void AddToWidgetPutsTheRouteForecastOnTheWidget()
        {
            var vm = Route(false);
            bool announced = false;
            MessagingCenter.Subscribe<object>(this, EventBus.TrackAddedToWidgetEvent, _ => announced = true);
            vm.AddWidgetCommand.Execute(null);
            var popup = popups.Last("ShowPopupFilledWithCancelCont");
            Assert.Equal("AddTrackWidgetDialogHeaderText", popup[0]);
            ((Action<string>)popup[2])("Flight");
            MessagingCenter.Unsubscribe<object>(this, EventBus.TrackAddedToWidgetEvent);

            var widget = (WidgetData.TrackWidget)((WidgetRepository.WidgetOption.Some)WidgetRepository.getWidgetData(settings)).Item;
            Assert.Equal(("Flight", 800), (widget.Item1.name, widget.Item1.Speed));
            Assert.Equal(vm.Weather.Select(r => r.Date.FullDate), widget.Item2.Select(e => e.Date.FullDate));
            Assert.True(announced);
            Assert.Equal(new object[] { "MeteogramInformation", "WidgetAddedSuccessText" }, popups.Last("DisplayAlert"));
        }
    }
}
