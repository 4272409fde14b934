using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using DalleNo.ExternalAPIs;
using DalleNo.Meteogram.UI;
using DalleNo.SharedKernel;
using DalleNo.SharedKernel.Generic;
using DalleNo.ViewModel;
using DalleNo.ViewModel.PointMeteogram;
using DalleNo.Widget;
using Microsoft.FSharp.Core;
using TinyIoC;
using Xamarin.Forms;
using XLabs.Ioc;
using XLabs.Ioc.TinyIOC;
using Xunit;

namespace DalleNo.Tests
{
    /// <summary>The point meteogram (forecast of a tapped place) through its view model's toolbar commands, over the web API stand-in.</summary>
    [Collection("WebApis")]
    public class PointMeteogramTests
    {
        /// <summary>Stands for one of the app's platform services and records each call made to it.</summary>
        public class Calls : DispatchProxy
        {
            readonly List<(string Name, object[] Args)> log = new List<(string, object[])>();
            protected override object Invoke(MethodInfo method, object[] args)
            {
                lock (log) log.Add((method.Name, args));
                return method.ReturnType == typeof(Task) ? Task.CompletedTask : null;
            }
            public object[] Last(string name) { lock (log) return log.LastOrDefault(c => c.Name == name).Args; }
            public static T Of<T>(out Calls calls) { T proxy = Create<T, Calls>(); calls = (Calls)(object)proxy; return proxy; }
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

        static readonly Coordinate Krakow = new Coordinate(50.0647, 19.945);
        readonly MemorySettings settings = new MemorySettings();
        readonly Calls logger, spinner, ads, popups, share;

        // As MainActivity does: Forms started, the services registered and handed to Resolver.
        public PointMeteogramTests()
        {
            Xamarin.Forms.Forms.Init(null, null);
            var ioc = new TinyIoCContainer();
            ioc.Register<ISettings>(settings);
            ioc.Register<ILocalize>(new KeyLocalize());
            ioc.Register<IHttpClientPool>(new DalleNo.ViewModel.HttpClientPool.HttpClientPool());
            ioc.Register(Calls.Of<IUserExperienceLogger>(out logger));
            ioc.Register(Calls.Of<ISpinnerService>(out spinner));
            ioc.Register(Calls.Of<IAdmobInterstitial>(out ads));
            ioc.Register(Calls.Of<IEntryPopupLoader>(out popups));
            ioc.Register(Calls.Of<IShareService>(out share));
            Resolver.SetResolver(new TinyResolver(ioc));
        }

        // As NavigationService.NavigateToPointMeteogramView does: the place's forecast, then the view model over it.
        PointMeteogramViewModel Open(bool premium, FSharpOption<string> savedName)
        {
            var rows = PointMeteogramUIBuilder.buildFor(Krakow, TemperatureUnit.Celsius, WindSpeedUnit.MeterPerSecond,
                WorldWeatherOnlineAPI.createProviderForOnePlace(SettingsRepository.getLanguage(""), Resolver.Resolve<IHttpClientPool>().Get().GetStringAsync), DateTime.Now);
            var vm = new PointMeteogramViewModel(((Result<List<PointWeatherEntryForUI>, WorldWeatherOnlineAPI.Error>.Success)rows).Item,
                Krakow, TemperatureUnit.Celsius, WindSpeedUnit.MeterPerSecond, "Ann", savedName, premium);
            vm.Settings = settings;
            return vm;
        }

        // The name popup as the user leaves it: its header and proposed name; OK answers with the given name.
        object[] NamePopup() => popups.Last("ShowPopupFilledWithCancelCont");
        void Ok(string name) => ((Action<string>)NamePopup()[2])(name);

        void Refresh(PointMeteogramViewModel vm)
        {
            vm.RefreshMeteogramCommand.Execute(null);
            Assert.True(SpinWait.SpinUntil(() => spinner.Last("HideSpinner") != null, 20000));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void RefreshFetchesTheForecastAgainAfterTheAdForFreeUsers(bool premium)
        {
            var vm = Open(premium, null);
            var shown = vm.Weather;
            var changed = new List<string>();
            vm.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            Refresh(vm);
            Assert.Equal(!premium, ads.Last("DisplayRefreshPointMeteogramAd") != null);
            Assert.NotSame(shown, vm.Weather);
            Assert.NotEmpty(vm.Weather);
            Assert.Equal(new[] { "Weather" }, changed);
        }

        [Fact]
        public void FailedRefreshKeepsTheRowsAndSaysSo()
        {
            var vm = Open(true, null);
            var shown = vm.Weather;
            string api = Environment.GetEnvironmentVariable(ApiBase.Variable);
            Environment.SetEnvironmentVariable(ApiBase.Variable, "http://127.0.0.1:1");
            try { Refresh(vm); }
            finally { Environment.SetEnvironmentVariable(ApiBase.Variable, api); }
            Assert.Same(shown, vm.Weather);
            Assert.Equal(new object[] { "MeteogramLoadErrorHeaderText", "MeteogramLoadErrorBodyText" }, popups.Last("DisplayAlertTimeout"));
        }

        [Fact]
        public void SaveKeepsThePlaceAsAPointTrack()
        {
            var vm = Open(false, null);
            bool announced = false;
            MessagingCenter.Subscribe<object>(this, "TrackSaved", _ => announced = true);
            vm.SaveMeteogramCommand.Execute(null);
            DateTime first = vm.Weather.First().Date.FullDate, last = vm.Weather.Last().Date.FullDate;
            Assert.Equal(new object[] { "SaveTrackMeteogramDialogHeaderText", $"Ann {first:dd.MM.yyyy} - {last:dd.MM.yyyy}" }, NamePopup().Take(2));
            Ok("Home");
            MessagingCenter.Unsubscribe<object>(this, "TrackSaved");

            var saved = ((Track.PointTrack)Assert.Single(TrackRepository.getTracks(settings))).Item;
            Assert.Equal(("Home", Krakow.Latitude, Krakow.Longitude), (saved.name, saved.Position.Latitude, saved.Position.Longitude));
            Assert.True(announced);
            Assert.Equal(new object[] { "MeteogramInformation", "TrackSavedBodyText" }, popups.Last("DisplayAlert"));
        }

        [Fact]
        public void AddToWidgetPutsThePlaceForecastOnTheWidget()
        {
            var vm = Open(false, FSharpOption<string>.Some("Office"));
            bool announced = false;
            MessagingCenter.Subscribe<object>(this, EventBus.TrackAddedToWidgetEvent, _ => announced = true);
            vm.AddWidgetCommand.Execute(null);
            Assert.Equal("Office", NamePopup()[1]);
            Ok("Office");
            MessagingCenter.Unsubscribe<object>(this, EventBus.TrackAddedToWidgetEvent);

            var widget = (WidgetData.PointWidget)((WidgetRepository.WidgetOption.Some)WidgetRepository.getWidgetData(settings)).Item;
            Assert.Equal("Office", widget.Name());
            Assert.Equal(vm.Weather.Select(r => r.Date.FullDate), widget.Item2.Select(e => e.Date.FullDate));
            Assert.True(announced);
            Assert.NotNull(logger.Last("PointAddedToWidget"));
        }

        [Fact]
        public void ShareSendsTheNamedForecastWithItsDates()
        {
            var vm = Open(false, null);
            vm.ShareMeteogramCommand.Execute(null);
            Assert.Equal("EnterMeteogramNameHeader", NamePopup()[0]);
            Ok("Trip");
            Assert.Equal(new object[] { "Ann", "Trip", vm.Weather.First().Date.FullDate, vm.Weather.Last().Date.FullDate }, share.Last("Share").Take(4));
        }
    }
}
