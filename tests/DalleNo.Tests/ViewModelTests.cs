using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using DalleNo.ExternalAPIs;
using DalleNo.Meteogram;
using DalleNo.Meteogram.UI;
using DalleNo.SharedKernel;
using DalleNo.SharedKernel.Generic;
using DalleNo.ViewModel;
using Microsoft.FSharp.Core;
using TinyIoC;
using Xamarin.Forms;
using XLabs.Ioc;
using XLabs.Ioc.TinyIOC;
using Xunit;
using MapViewModel = DalleNo.ViewModel.ViewModels.MapViewModel;
using MeteogramVM = DalleNo.ViewModel.MeteogramViewModel.Meteogram2;

namespace DalleNo.Tests
{
    /// <summary>The map screen's menu and the route meteogram through their own commands, as MapView joins them.</summary>
    [Collection("Resolver")]
    public class ViewModelTests : IDisposable
    {
        /// <summary>Answers every call with a default: a finished task, true, or null.</summary>
        public class Quiet<T> : DispatchProxy
        {
            public static T Make() => Create<T, Quiet<T>>();
            protected override object Invoke(MethodInfo m, object[] args) =>
                m.ReturnType == typeof(Task) ? Task.CompletedTask : m.ReturnType == typeof(bool) ? true : null;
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

        /// <summary>The user answers every popup with Answer and OK.</summary>
        class Popups : IEntryPopupLoader
        {
            public string Answer;
            public void ShowOkCancel(string title, Action ok) => ok();
            public void ShowOkCancelWithCancelCont(string title, Action ok, Action cancel) => ok();
            public void ShowPopupFilled(string title, string text, Action<string> ok) => ok(Answer);
            public void ShowPopupFilledWithCancelCont(string title, string text, Action<string> ok, Action cancel) => ok(Answer);
            public void DisplayAlert(string title, string message) { }
            public Task<bool> DisplayAlertAsync(string title, string message) => Task.FromResult(true);
            public void DisplayAlertTimeout(string title, string message) { }
        }

        readonly MemorySettings settings = new MemorySettings();
        readonly Popups popups = new Popups();
        readonly List<MapViewModel> maps = new List<MapViewModel>();

        // As MainActivity does: Forms started, the services registered and handed to Resolver.
        public ViewModelTests()
        {
            Forms.Init(null, null);
            var c = new TinyIoCContainer();
            c.Register<ISettings>(settings);
            c.Register<ILocalize>(new KeyLocalize());
            c.Register<IEntryPopupLoader>(popups);
            c.Register(Quiet<IUserExperienceLogger>.Make());
            c.Register(Quiet<ICurrentScreenLogger>.Make());
            c.Register(Quiet<IAdmobInterstitial>.Make());
            c.Register(Quiet<ISpinnerService>.Make());
            c.Register(Quiet<IConnectivity>.Make());
            c.Register<IHttpClientPool>(new DalleNo.ViewModel.HttpClientPool.HttpClientPool());
            Resolver.SetResolver(new TinyResolver(c));
        }

        public void Dispose() => maps.ForEach(m => m.Unsubscribe());

        // As MapView builds its view model and hands it the map.
        MapViewModel Map()
        {
            var map = new MapViewModel(settings, Resolver.Resolve<IUserExperienceLogger>()) { MapController = Quiet<IMapController>.Make(), EraseDrawingListener = Quiet<IEraseDrawingListener>.Make() };
            maps.Add(map);
            return map;
        }

        static readonly List<Coordinate> Route = new List<Coordinate> { new Coordinate(50.06, 19.94), new Coordinate(50.06, 21.0), new Coordinate(50.06, 22.0) };

        static WeatherRecord Forecast(Tuple<Coordinate, DateTime> at) =>
            new WeatherRecord(at.Item2, Temperature.NewTemperature(at.Item2.Hour, TemperatureUnit.Celsius), Pressure.NewPressure(1013), WindSpeed.NewWindSpeed(5, WindSpeedUnit.MeterPerSecond), "N", 113,
                new DayInformation(at.Item2.Date.AddHours(6), at.Item2.Date.AddHours(20)), new WeatherRecordDetails(Temperature.NewTemperature(at.Item2.Hour - 2, TemperatureUnit.Celsius), "Sunny", 10, 1.5, 5, 3));

        // As NavigationService builds a route meteogram: the timed path, its forecast rows, the view model over them.
        static (IEnumerable<Tuple<Coordinate, DateTime, double>> Path, List<WeatherEntryForUI> Rows) Forecasts()
        {
            var path = ((RoadPath.Path)TrackMeteogramTemplateBuilder.buildInKilometers(Route, DateTime.Now, 60)).Item1;
            var rows = ((Result<List<WeatherEntryForUI>, WorldWeatherOnlineAPI.Error>.Success)TrackMeteogramUIBuilder.buildFor(TemperatureUnit.Celsius, WindSpeedUnit.KilometerPerHour, SpeedUnit.Kilometer, path,
                FSharpFunc<IEnumerable<Tuple<Coordinate, DateTime>>, Result<WeatherRecord[], WorldWeatherOnlineAPI.Error>>.FromConverter(ps => Result<WeatherRecord[], WorldWeatherOnlineAPI.Error>.NewSuccess(ps.Select(Forecast).ToArray())))).Item;
            return (path, rows);
        }

        [Fact]
        public void SettingsChosenInTheMenuAreKeptForTheNextStart()
        {
            var menu = Map().Settings;
            var announced = new List<string>();
            foreach (var e in new[] { "LanguageChanged", "TemperatureChanged", "SpeedUnitChanged" })
                MessagingCenter.Subscribe<object>(this, e, _ => announced.Add(e));
            try
            {
                menu.SelectedLanguage = Language.EnglishUSA;
                // A new language brings its own units.
                Assert.True(new AppState(settings).TempUnit.IsFahrenheit);
                menu.SelectedLocalizableTemperatureUnit = menu.AvailableTemperatureUnits[2];
                menu.SelectedSpeedUnit = SpeedUnit.Kilometer;
                menu.SelectedWindSpeedUnit = WindSpeedUnit.MeterPerSecond;
                menu.AppState.Name = "Ann";
            }
            finally { foreach (var e in announced.Distinct()) MessagingCenter.Unsubscribe<object>(this, e); }

            Assert.Equal(new[] { "LanguageChanged", "TemperatureChanged", "SpeedUnitChanged" }, announced);
            Assert.True(menu.AppState.TempUnit.IsKelvin);
            // As a widget or App.OnResume builds the app state, and as the next start builds the menu.
            var next = new AppState(settings);
            var nextMenu = Map().Settings;
            Assert.Equal(Language.EnglishUSA, nextMenu.SelectedLanguage);
            Assert.True(next.TempUnit.IsKelvin && next.SpeedUnit.IsKilometer && next.WindSpeedUnit.IsMeterPerSecond);
            Assert.Equal("Kelvin", nextMenu.SelectedLocalizableTemperatureUnit.ToString());
            Assert.Equal("Ann", next.Name);
            // The car's starting 3 mph, converted when the unit changed.
            Assert.Equal(4.83, next.CurrentSpeed, 2);
        }

        [Fact]
        public void SavedTracksAreListedRenamedAndDeletedFromTheMenu()
        {
            var menu = Map().Settings;
            var (path, rows) = Forecasts();
            var meteogram = new MeteogramVM(RoadPath.NewPath(path, SpeedUnit.Kilometer), rows, Route, menu.AppState, null, null) { Settings = settings };
            foreach (var name in new[] { "Trip", "Home" })
            {
                popups.Answer = name;
                meteogram.SaveMeteogramCommand.Execute(null);
            }
            Func<IEnumerable<string>> names = () => menu.Tracks.Select(t => ((Track.RoadTrack)t).Item.name);
            Assert.Equal(new[] { "Trip", "Home" }, names());
            var trip = ((Track.RoadTrack)menu.Tracks.Head).Item;
            Assert.Equal(Route, trip.Points);
            Assert.Equal((int)menu.AppState.CurrentSpeed, trip.Speed);

            popups.Answer = "Holiday";
            menu.EditSavedTrackNameCommand.Execute(menu.Tracks.Head);
            Assert.Equal(new[] { "Holiday", "Home" }, names());
            menu.DeleteSavedTrackCommand.Execute(menu.Tracks.Head);
            Assert.Equal(new[] { "Home" }, names());
            Assert.Equal(new[] { "Home" }, Map().Settings.Tracks.Select(t => ((Track.RoadTrack)t).Item.name));
        }

        [Fact]
        public void RouteFinishedInTheBackgroundIsRestoredOnReturn()
        {
            var (path, rows) = Forecasts();
            // As NavigationService.SaveState keeps it while the app is in the background.
            MeteogramStateRepository.saveType("Meteogram");
            MeteogramStateRepository.saveMeteogramToPersistence(settings, rows);
            MeteogramStateRepository.saveMeteogramPointsToPersistence(Route);
            MeteogramStateRepository.saveMeteogramPathToPersistence(path);
            // Times read back as local ones and fractions as decimals: their clock value and nine places must come back.
            Func<string> saved = () => Regex.Replace(Regex.Replace(settings.GetStringValue("MeteogramJson"), @"(T[\d:.]+)[+-]\d\d:\d\d""", "$1\""), @"\d+\.\d{10,}", m => Math.Round(double.Parse(m.Value, CultureInfo.InvariantCulture), 9).ToString(CultureInfo.InvariantCulture));
            string before = saved();

            // As App.OnResume reads it back.
            Assert.Equal("Meteogram", MeteogramStateRepository.getType().Value);
            var entries = MeteogramStateRepository.getMeteogramFromPersistence(settings).Value;
            var restored = new MeteogramVM(RoadPath.NewPath(MeteogramStateRepository.getMeteogramPathFromPersistence().Value, SpeedUnit.Kilometer), entries,
                MeteogramStateRepository.getMeteogramPointsFromPersistence().Value, new AppState(settings), FSharpOption<string>.Some("Ann"), null);
            MeteogramStateRepository.saveType("");

            Assert.Null(MeteogramStateRepository.getType());
            Assert.Equal(rows.Count, restored.Weather.Count);
            MeteogramStateRepository.saveMeteogramToPersistence(settings, restored.Weather);
            Assert.Equal(before, saved());
            Assert.Equal(Route, MeteogramStateRepository.getMeteogramPointsFromPersistence().Value);
            Func<IEnumerable<Tuple<Coordinate, DateTime, double>>, object> rounded = ps => ps.Select(p => (Math.Round(p.Item1.Latitude, 9), Math.Round(p.Item1.Longitude, 9), p.Item2, Math.Round(p.Item3, 9))).ToList();
            Assert.Equal(rounded(path), rounded(MeteogramStateRepository.getMeteogramPathFromPersistence().Value));
        }
    }
}
