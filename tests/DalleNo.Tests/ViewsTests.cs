using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using DalleNo.ExternalAPIs;
using DalleNo.Meteogram;
using DalleNo.Meteogram.UI;
using DalleNo.SharedKernel;
using DalleNo.SharedKernel.Generic;
using DalleNo.Subscriptions;
using DalleNo.ViewModel;
using DalleNo.ViewModel.PointMeteogram;
using DalleNo.Views;
using DalleNo.Views.Details;
using Microsoft.FSharp.Core;
using Rg.Plugins.Popup.Services;
using TinyIoC;
using Xamarin.Forms;
using Xamarin.Forms.Xaml.Diagnostics;
using XLabs.Ioc;
using XLabs.Ioc.TinyIOC;
using Xunit;
using MeteogramVM = DalleNo.ViewModel.MeteogramViewModel.Meteogram2;

namespace DalleNo.Tests
{
    // The pages as the app builds them: App's MapView, NavigationService's meteogram pages, and the row popups a tap opens.
    [Collection("Resolver")]
    public class ViewsTests
    {
        /// <summary>Answers every call of T with a default (a finished task, false, null) unless a value is given by name.</summary>
        public class Quiet<T> : DispatchProxy
        {
            internal Dictionary<string, object> Answers = new Dictionary<string, object>();
            public static T With(params (string, object)[] answers)
            {
                var proxy = Create<T, Quiet<T>>();
                ((Quiet<T>)(object)proxy).Answers = answers.ToDictionary(a => a.Item1, a => a.Item2);
                return proxy;
            }
            protected override object Invoke(MethodInfo m, object[] args)
            {
                if (Answers.TryGetValue(m.Name, out var answer)) return answer;
                var t = m.ReturnType;
                if (t == typeof(Task)) return Task.CompletedTask;
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Task<>))
                    return typeof(Task).GetMethod("FromResult").MakeGenericMethod(t.GetGenericArguments()[0]).Invoke(null, new object[] { null });
                return t.IsValueType && t != typeof(void) ? Activator.CreateInstance(t) : null;
            }
        }

        class MemorySettings : ISettings
        {
            readonly Dictionary<string, string> values = new Dictionary<string, string>();
            public string GetStringValue(string key) => values.TryGetValue(key, out var v) ? v : "";
            public void SaveStringValue(string key, string value) => values[key] = value;
        }

        static readonly List<string> Failures = new List<string>();
        static readonly ISettings Settings = new MemorySettings();

        static ViewsTests()
        {
            Forms.Init(null, null);
            BindingDiagnostics.BindingFailed += (_, e) => Failures.Add(string.Format(e.Message, e.MessageArgs));
        }

        // As MainActivity.SetIoC does, with the device's services answering quietly and a German phone in Germany.
        static App StartApp()
        {
            var c = TinyIoCContainer.Current;
            var localize = Quiet<ILocalize>.With(("GetCurrentCultureInfo", new CultureInfo("de-DE")), ("GetTwoLetterISORegionName", "DE"));
            var online = Quiet<IConnectivity>.With(("IsOnline", true));
            var popups = Quiet<IEntryPopupLoader>.With();
            var http = new ViewModel.HttpClientPool.HttpClientPool();
            c.Register<ISettings>(Settings);
            c.Register<ILocalize>(localize);
            c.Register<IConnectivity>(online);
            c.Register<IEntryPopupLoader>(popups);
            c.Register<IHttpClientPool>(http);
            c.Register<ISpinnerService>(Quiet<ISpinnerService>.With());
            c.Register<IAdmobInterstitial>(Quiet<IAdmobInterstitial>.With());
            c.Register<IUserExperienceLogger>(Quiet<IUserExperienceLogger>.With());
            c.Register<ICurrentScreenLogger>(Quiet<ICurrentScreenLogger>.With());
            c.Register<IInAppBilling>(Quiet<IInAppBilling>.With(("GetPurchases", Task.FromResult<IReadOnlyList<Purchase>>(new Purchase[0]))));
            c.Register<INavigationService>(new WithInternetConnectionCheck(new NavigationService(online, popups, localize, http), online, popups, localize));
            Resolver.SetResolver(new TinyResolver(c));
            LocationOnCultureProvider.getResourceStreamFunc = name => typeof(AppState).Assembly.GetManifestResourceStream(name);
            Failures.Clear();
            return new App();
        }

        static readonly DateTime Now = DateTime.Now;
        static readonly Coordinate[] Route = { new Coordinate(50.06, 19.94), new Coordinate(50.06, 21.0), new Coordinate(50.06, 22.0) };

        static WeatherRecord Forecast(Tuple<Coordinate, DateTime> at) =>
            new WeatherRecord(at.Item2, Temperature.NewTemperature(at.Item2.Hour, TemperatureUnit.Celsius), Pressure.NewPressure(1013), WindSpeed.NewWindSpeed(5, WindSpeedUnit.MeterPerSecond), "N", 113,
                new DayInformation(at.Item2.Date.AddHours(6), at.Item2.Date.AddHours(20)), new WeatherRecordDetails(Temperature.NewTemperature(at.Item2.Hour - 2, TemperatureUnit.Celsius), "Sunny", 10, 1.5, 5, 0));

        static Result<WeatherRecord[], WorldWeatherOnlineAPI.Error> Success(IEnumerable<WeatherRecord> r) => Result<WeatherRecord[], WorldWeatherOnlineAPI.Error>.NewSuccess(r.ToArray());

        static IEnumerable<Element> Tree(Element e) => new[] { e }.Concat(((IElementController)e).LogicalChildren.SelectMany(Tree));

        static IEnumerable<string> Texts(Element e) => Tree(e).OfType<Label>().Select(l => l.Text);

        /// <summary>Taps the first row as the list renderer reports it, and returns the popup the page opened.</summary>
        static async Task<Page> TapFirstRow(Page page)
        {
            page.FindByName<ListView>("verticalList").NotifyRowTapped(0);
            await Task.Yield();
            var popup = PopupNavigation.Instance.PopupStack.Last();
            await PopupNavigation.Instance.PopAsync();
            return popup;
        }

        [Fact]
        public void MapViewBindsItsViewModelAndMenuOnFirstAppearance()
        {
            var map = (MapView)((NavigationPage)StartApp().MainPage).RootPage;
            map.SendAppearing();

            var vm = Assert.IsType<ViewModel.ViewModels.MapViewModel>(map.BindingContext);
            Assert.Same(vm.Settings, map.Master.BindingContext);
            Assert.Contains("Einstellungen", Texts(map.Master));
            Assert.Empty(Failures);
        }

        [Fact]
        public async Task RouteMeteogramAndItsRowDetailsBind()
        {
            var app = StartApp();
            var path = ((RoadPath.Path)TrackMeteogramTemplateBuilder.buildInKilometers(Route, Now, 60)).Item1;
            var rows = ((Result<List<WeatherEntryForUI>, WorldWeatherOnlineAPI.Error>.Success)TrackMeteogramUIBuilder.buildFor(TemperatureUnit.Celsius, WindSpeedUnit.KilometerPerHour, SpeedUnit.Kilometer, path,
                FSharpFunc<IEnumerable<Tuple<Coordinate, DateTime>>, Result<WeatherRecord[], WorldWeatherOnlineAPI.Error>>.FromConverter(ps => Success(ps.Select(Forecast))))).Item;
            // As App.OnResume reopens a finished route.
            var vm = new MeteogramVM(RoadPath.NewPath(path, SpeedUnit.Kilometer), rows, Route.ToList(), new AppState(Settings), FSharpOption<string>.Some("Trip"), FSharpOption<IEnumerable<Coordinate>>.None);
            var navigation = Resolver.Resolve<INavigationService>();
            navigation.PreloadMeteogramView();
            await navigation.NavigateToMeteogramViewWithVM(vm);
            var page = Assert.IsType<MeteogramViewVertical>(((NavigationPage)app.MainPage).CurrentPage);
            page.SendAppearing();

            Assert.Same(vm, page.BindingContext);
            Assert.Same(rows, page.FindByName<ListView>("verticalList").ItemsSource);
            var details = Assert.IsType<TrackMeteogramRowDetailsView>(await TapFirstRow(page));
            Assert.Contains(rows[0].Record.Details.WeatherDescription, Texts(details));
            Assert.Empty(Failures);
        }

        [Fact]
        public async Task PointMeteogramAndItsRowDetailsBind()
        {
            var app = StartApp();
            var rows = ((Result<List<PointWeatherEntryForUI>, WorldWeatherOnlineAPI.Error>.Success)PointMeteogramUIBuilder.buildFor(Route[0], TemperatureUnit.Celsius, WindSpeedUnit.KilometerPerHour,
                FSharpFunc<Coordinate, Result<WeatherRecord[], WorldWeatherOnlineAPI.Error>>.FromConverter(c => Success(Enumerable.Range(0, 96).Select(h => Forecast(Tuple.Create(c, Now.Date.AddHours(h)))))), Now)).Item;
            // As NavigationService.NavigateToPointMeteogramView builds it.
            var vm = new PointMeteogramViewModel(rows, Route[0], TemperatureUnit.Celsius, WindSpeedUnit.KilometerPerHour, "Ann", FSharpOption<string>.None, false) { Settings = Settings };
            var page = new PointMeteogram(vm);
            await app.MainPage.Navigation.PushAsync(page);
            page.SendAppearing();

            Assert.Same(rows, page.FindByName<ListView>("verticalList").ItemsSource);
            var details = Assert.IsType<MeteogramRowDetailsView>(await TapFirstRow(page));
            Assert.Contains(rows[0].Temperature.TemperatureText, Texts(details));
            Assert.Empty(Failures);
        }
    }
}
