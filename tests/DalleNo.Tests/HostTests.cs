using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Android.App;
using AndroidHost;
using DalleNo.Droid;
using DalleNo.Droid.Renderers;
using DalleNo.Droid.Widget;
using DalleNo.ExternalAPIs;
using DalleNo.Meteogram;
using DalleNo.Meteogram.UI;
using DalleNo.SharedKernel;
using SettingsRepository = DalleNo.SharedKernel.Generic.Settings.SettingsRepository;
using Microsoft.FSharp.Core;
using DalleNo.ViewModel;
using DalleNo.Views;
using DalleNo.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using XLabs.Ioc;
using Xunit;
using MapViewModel = DalleNo.ViewModel.ViewModels.MapViewModel;
using Color = DalleNo.SharedKernel.Color;
using Span = DalleNo.Meteogram.UI.Span;

namespace DalleNo.Tests
{
    /// <summary>The app as Android starts it (stubs/AndroidHost): from its manifest, its widget on the home screen.</summary>
    [Collection("WebApis")]
    public class HostTests
    {
        static HostTests()
        {
            Android.OS.Environment.DataDirectory = Path.Combine(Path.GetTempPath(), "dalleno-host-tests-" + Guid.NewGuid().ToString("N"));
        }

        [Fact]
        public void LauncherStartShowsTheMapWithItsViewModel()
        {
            TestApp.NewProcess(); // MainActivity registers the app's services
            var log = new StringWriter();
            string[] Shown() { lock (log) return log.ToString().Split(Environment.NewLine).Where(l => l.StartsWith("activity") || l.StartsWith("page")).ToArray(); }
            Activity main = null;
            try
            {
                using var phone = new Phone(typeof(MainActivity).Assembly, log);
                phone.Start();
                phone.Launch();
                Assert.True(SpinWait.SpinUntil(() => Shown().Contains("page: MapView"), 20000));
                var map = (MapView)((NavigationPage)Xamarin.Forms.Application.Current.MainPage).CurrentPage;
                main = Assert.IsType<MainActivity>(phone.Top);
                Assert.IsType<MapViewModel>(map.BindingContext);
                Assert.IsType<AppMasterDetailRenderer>(Platform.GetRenderer(map));
            }
            finally
            {
                // The phone's process would end with it: the activity's subscriptions end here.
                foreach (var name in new[] { EventBus.LanguageChangedEvent, EventBus.TemperatureChangedEvent, EventBus.WindSpeedUnitChangedEvent, EventBus.SpeedUnitChangedEvent, EventBus.TrackAddedToWidgetEvent })
                    if (main != null) MessagingCenter.Unsubscribe<object>(main, name);
                ((Xamarin.Forms.Application.Current?.MainPage as NavigationPage)?.RootPage?.BindingContext as MapViewModel)?.Unsubscribe();
            }
            Assert.Equal(new[] { "activity: SplashActivity", "activity: MainActivity", "page: MapView" }, Shown());
        }

        [Theory]
        [InlineData(false, "mph", null)]
        [InlineData(true, "mph", "m")]
        [InlineData(true, "km/h", "km")]   // the speed unit switched after the route went on the widget
        public void PlacedWidgetShowsTheSavedRowInTheUsersUnits(bool track, string speedUnit, string distanceLabel)
        {
            // A user of °F and, when the route went on the widget, of miles.
            var settings = new WidgetSettings(Phone.Context);
            SettingsRepository.saveTemperatureUnit(settings, TemperatureUnit.Fahrenheit);
            SettingsRepository.saveSpeedUnit(settings, SpeedUnit.From(speedUnit));
            var now = DateTime.Now;
            var next = now.Date.AddHours(now.Hour + 1);
            var white = new Color(1.0, 1.0, 1.0, 1.0, 1.0, 0.0, 0.0);
            WidgetData saved;
            string distance = null;
            if (track)
            {
                // The route's meteogram rows at 60 mph; placing the widget refreshes them from the forecast of the next point.
                var path = ((RoadPath.Path)TrackMeteogramTemplateBuilder.buildInMiles(TestApp.Route, now, 60)).Item1;
                var rows = ((Result<List<WeatherEntryForUI>, WorldWeatherOnlineAPI.Error>.Success)TrackMeteogramUIBuilder.buildFor(TemperatureUnit.Fahrenheit, WindSpeedUnit.MilePerHour, SpeedUnit.Mile, path,
                    FSharpFunc<IEnumerable<Tuple<Coordinate, DateTime>>, Result<WeatherRecord[], WorldWeatherOnlineAPI.Error>>.FromConverter(ps => TestApp.Success(ps.Select(TestApp.Forecast))))).Item;
                var shown = Distance.NewDistance((int)rows.First(r => r.Date.FullDate > now).Record.Distance.Item1, SpeedUnit.Mile);
                distance = ((int)shown.GetValueIn(SpeedUnit.From(speedUnit))).ToString();
                saved = WidgetData.NewTrackWidget(new RoadTrack(now, "Trip", TestApp.Route, 60), rows.Select(Services.ConvertUiEntry), RoadPath.NewPath(path, SpeedUnit.Mile));
            }
            else
            {
                // The meteogram's row says 23 (°F, that is −5 °C).
                var record = new PointMeteogramBuilder.PointWeatherRecord(next, Temperature.NewTemperature(23.0, TemperatureUnit.Fahrenheit), Pressure.NewPressure(1013), WindSpeed.NewWindSpeed(5, WindSpeedUnit.MeterPerSecond), "NE", "sun", TimeOfDay.Day, null);
                saved = WidgetData.NewPointWidget(new PointTrack(now, "Home", new Coordinate(52.1, 21.0)), new[] { Services.toWidgetWeatherEntry(new PointWeatherEntryForUI(new DateEntry("Mon", new Span[0], next),
                    new TemperatureEntryForUI("23", white, new ArgbColor(1.0, 1.0, 0.5, 0.0)), "umbrella.png", white, "1013 hPa", "sun.png", "wind_1_NE.png", record)) });
            }
            WidgetRepository.saveWidgetData(saved, settings);
            using var phone = new Phone(typeof(MainActivity).Assembly, TextWriter.Null);
            phone.Start();
            phone.PlaceWidget();

            Assert.True(SpinWait.SpinUntil(() => phone.Widget != null, 20000));
            Assert.Equal(track ? Resource.Layout.widget_track : Resource.Layout.widget_point, phone.Widget.LayoutId);
            Assert.Equal(saved.Name(), phone.Widget.Texts[Resource.Id.widget_loc_name]);
            if (track) Assert.Equal((distance, distanceLabel), (phone.Widget.Texts[Resource.Id.widgetdistance], phone.Widget.Texts[Resource.Id.widget_spunit]));
            else Assert.Equal((" " + next.ToString("HH:mm"), "23"), (phone.Widget.Texts[Resource.Id.widget_hours], phone.Widget.Texts[Resource.Id.widget_yearT]));
            Assert.Contains(AlarmManager.Alarms, a => a.IntervalMillis == 3600000 && a.Operation.Intent.Action == DalleNoWidget.ACTION_AUTO_UPDATE_WIDGET);
        }
    }
}
