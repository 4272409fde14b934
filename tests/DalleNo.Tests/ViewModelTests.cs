using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using DalleNo.SharedKernel;
using DalleNo.ViewModel;
using Microsoft.FSharp.Core;
using Xamarin.Forms;
using XLabs.Ioc;
using Xunit;
using MapViewModel = DalleNo.ViewModel.ViewModels.MapViewModel;
using MeteogramVM = DalleNo.ViewModel.MeteogramViewModel.TrackMeteogramViewModel;

namespace DalleNo.Tests
{
    /// <summary>The map screen's menu and kept camera, and the route meteogram, through their own commands as MapView joins them.</summary>
    [Collection("Resolver")]
    public class ViewModelTests : IDisposable
    {
        readonly TestApp app = new TestApp();
        readonly List<MapViewModel> maps = new List<MapViewModel>();

        public void Dispose() => maps.ForEach(m => m.Unsubscribe());

        // As MapView builds its view model and hands it the map.
        MapViewModel Map()
        {
            var map = new MapViewModel(app.Settings, Resolver.Resolve<IUserExperienceLogger>()) { MapController = Calls.Of<IMapController>(out _), EraseDrawingListener = Calls.Of<IEraseDrawingListener>(out _) };
            maps.Add(map);
            return map;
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
                Assert.True(new AppState(app.Settings).TempUnit.IsFahrenheit);
                menu.SelectedLocalizableTemperatureUnit = menu.AvailableTemperatureUnits[2];
                menu.SelectedSpeedUnit = SpeedUnit.Kilometer;
                menu.SelectedWindSpeedUnit = WindSpeedUnit.MeterPerSecond;
                menu.AppState.Name = "Ann";
            }
            finally { foreach (var e in announced.Distinct()) MessagingCenter.Unsubscribe<object>(this, e); }

            Assert.Equal(new[] { "LanguageChanged", "TemperatureChanged", "SpeedUnitChanged" }, announced);
            Assert.True(menu.AppState.TempUnit.IsKelvin);
            // As a widget or App.OnResume builds the app state, and as the next start builds the menu.
            var next = new AppState(app.Settings);
            var nextMenu = Map().Settings;
            Assert.Equal(Language.EnglishUSA, nextMenu.SelectedLanguage);
            Assert.True(next.TempUnit.IsKelvin && next.SpeedUnit.IsKilometer && next.WindSpeedUnit.IsMeterPerSecond);
            Assert.Equal("Kelvin", nextMenu.SelectedLocalizableTemperatureUnit.ToString());
            Assert.Equal("Ann", next.Name);
            // The car's starting 30 mph, converted when the unit changed.
            Assert.Equal(48.28, next.CurrentSpeed, 2);
        }

        [Fact]
        public void SavedTracksAreListedRenamedAndDeletedFromTheMenu()
        {
            var menu = Map().Settings;
            var (path, rows) = TestApp.RouteForecast();
            var meteogram = new MeteogramVM(RoadPath.NewPath(path, SpeedUnit.Kilometer), rows, TestApp.Route, menu.AppState, null, null) { Settings = app.Settings };
            foreach (var name in new[] { "Trip", "Home" })
            {
                meteogram.SaveMeteogramCommand.Execute(null);
                app.Ok(name);
            }
            Func<IEnumerable<string>> names = () => menu.Tracks.Select(t => ((Track.RoadTrack)t).Item.name);
            Assert.Equal(new[] { "Trip", "Home" }, names());
            var trip = ((Track.RoadTrack)menu.Tracks.Head).Item;
            Assert.Equal(TestApp.Route, trip.Points);
            Assert.Equal((int)menu.AppState.CurrentSpeed, trip.Speed);

            menu.EditSavedTrackNameCommand.Execute(menu.Tracks.Head);
            ((Action<string>)app.Popups.Last("ShowPopupFilled")[2])("Holiday");
            Assert.Equal(new[] { "Holiday", "Home" }, names());
            menu.DeleteSavedTrackCommand.Execute(menu.Tracks.Head);
            ((Action)app.Popups.Last("ShowOkCancelWithCancelCont")[1])();
            Assert.Equal(new[] { "Home" }, names());
            Assert.Equal(new[] { "Home" }, Map().Settings.Tracks.Select(t => ((Track.RoadTrack)t).Item.name));
            // A stored track that can't be read (its speed out of range) hides none of the others.
            app.Settings.SaveStringValue("TracksJson", app.Settings.GetStringValue("TracksJson").Insert(1,
                "{\"Case\":\"RoadTrack\",\"Fields\":[{\"creationDate\":\"2026-01-01T00:00:00\",\"name\":\"Bad\",\"speed\":99999999999,\"points\":[]}]},"));
            Assert.Equal(new[] { "Home" }, Map().Settings.Tracks.Select(t => ((Track.RoadTrack)t).Item.name));
        }

        [Fact]
        public void RouteFinishedInTheBackgroundIsRestoredOnReturn()
        {
            var (path, rows) = TestApp.RouteForecast();
            // As NavigationService.SaveState keeps it while the app is in the background.
            MeteogramStateRepository.saveType("Meteogram");
            MeteogramStateRepository.saveMeteogramToPersistence(app.Settings, rows);
            MeteogramStateRepository.saveMeteogramPointsToPersistence(TestApp.Route);
            MeteogramStateRepository.saveMeteogramPathToPersistence(path);
            // Times read back as local ones and fractions as decimals: their clock value and nine places must come back.
            Func<string> saved = () => Regex.Replace(Regex.Replace(app.Settings.GetStringValue("MeteogramJson"), @"(T[\d:.]+)[+-]\d\d:\d\d""", "$1\""), @"\d+\.\d{10,}", m => Math.Round(double.Parse(m.Value, CultureInfo.InvariantCulture), 9).ToString(CultureInfo.InvariantCulture));
            string before = saved();

            // As App.OnResume reads it back.
            Assert.Equal("Meteogram", MeteogramStateRepository.getType().Value);
            var entries = MeteogramStateRepository.getMeteogramFromPersistence(app.Settings).Value;
            var restored = new MeteogramVM(RoadPath.NewPath(MeteogramStateRepository.getMeteogramPathFromPersistence().Value, SpeedUnit.Kilometer), entries,
                MeteogramStateRepository.getMeteogramPointsFromPersistence().Value, new AppState(app.Settings), FSharpOption<string>.Some("Ann"), null);
            MeteogramStateRepository.saveType("");

            Assert.Null(MeteogramStateRepository.getType());
            Assert.Equal(rows.Count, restored.Weather.Count);
            MeteogramStateRepository.saveMeteogramToPersistence(app.Settings, restored.Weather);
            Assert.Equal(before, saved());
            Assert.Equal(TestApp.Route, MeteogramStateRepository.getMeteogramPointsFromPersistence().Value);
            Func<IEnumerable<Tuple<Coordinate, DateTime, double>>, object> rounded = ps => ps.Select(p => (Math.Round(p.Item1.Latitude, 9), Math.Round(p.Item1.Longitude, 9), p.Item2, Math.Round(p.Item3, 9))).ToList();
            Assert.Equal(rounded(path), rounded(MeteogramStateRepository.getMeteogramPathFromPersistence().Value));
        }

        [Fact]
        public void MapCameraIsKeptBetweenRuns()
        {
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Null(MapSettingsRepository.getMapSettings(app.Settings));
                MapSettingsRepository.saveMapSettings(new MapSettingsRepository.MapSettings(52.2297, 21.0122, 7.5f), app.Settings);
                var saved = MapSettingsRepository.getMapSettings(app.Settings).Value;
                Assert.Equal((52.2297, 21.0122, 7.5), (saved.Latitude, saved.Longitude, saved.Zoom));
                Assert.False(MapSettingsRepository.areMapSettings_iOS(app.Settings));
            }
            finally { CultureInfo.CurrentCulture = culture; }
        }
    }
}
