using System;
using System.IO;
using System.Linq;
using System.Threading;
using Android.App;
using AndroidHost;
using DalleNo.Droid;
using DalleNo.Droid.Renderers;
using DalleNo.Droid.Widget;
using DalleNo.Meteogram.UI;
using DalleNo.SharedKernel;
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

        [Fact]
        public void PlacedWidgetShowsTheSavedPoint()
        {
            var now = DateTime.Now;
            var next = now.Date.AddHours(now.Hour + 1);
            var white = new Color(1.0, 1.0, 1.0, 1.0, 1.0, 0.0, 0.0);
            var entry = new WidgetWeatherEntry(new DateEntry("Mon", new Span[0], next), "sun.png",
                new WidgetTemperatureEntry("21°", white, new Color2(1.0, 1.0, 0.5, 0.0), 21, 21), "wind_1_NE.png", "5", "m/s", 5, 1013, "1013 hPa", "umbrella.png", "0", "Kilometer", white);
            WidgetRepository.saveWidgetData(WidgetData.NewPointWidget(new PointTrack(now, "Home", new Coordinate(52.1, 21.0)), new[] { entry }), new WidgetSettings(Phone.Context));
            using var phone = new Phone(typeof(MainActivity).Assembly, TextWriter.Null);
            phone.Start();
            phone.PlaceWidget();

            Assert.True(SpinWait.SpinUntil(() => phone.Widget != null, 20000));
            Assert.Equal(Resource.Layout.widget_point, phone.Widget.LayoutId);
            Assert.Equal("Home", phone.Widget.Texts[Resource.Id.widget_loc_name]);
            Assert.Equal(" " + next.ToString("HH:mm"), phone.Widget.Texts[Resource.Id.widget_hours]);
            Assert.Contains(AlarmManager.Alarms, a => a.IntervalMillis == 3600000 && a.Operation.Intent.Action == DalleNoWidget.ACTION_AUTO_UPDATE_WIDGET);
        }
    }
}
