using System;
using System.IO;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Widget;
using AndroidHost;
using DalleNo.Droid;
using DalleNo.Droid.Renderers;
using DalleNo.ExternalAPIs;
using DalleNo.SharedKernel;
using DalleNo.SharedKernel.Generic;
using DalleNo.ViewModel;
using DalleNo.Views;
using DalleNo.Views.Controls;
using DalleNo.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using XLabs.Ioc;
using Xunit;
using MapView = DalleNo.Views.MapView;
using MapViewModel = DalleNo.ViewModel.ViewModels.MapViewModel;
using AView = Android.Views.View;

namespace DalleNo.Tests
{
    /// <summary>The map screen's jobs on the phone (stubs/AndroidHost), as the user does them, over the web API stand-in.</summary>
    [Collection("WebApis")]
    public class MapJobTests : IDisposable
    {
        static readonly Coordinate Krakow = new Coordinate(50.0647, 19.945);
        readonly string data = Android.OS.Environment.DataDirectory;

        // Each test on a new phone.
        public MapJobTests() => Android.OS.Environment.DataDirectory = Path.Combine(Path.GetTempPath(), "dalleno-map-tests-" + Guid.NewGuid().ToString("N"));

        public void Dispose() => Android.OS.Environment.DataDirectory = data;

        /// <summary>One run of the app on the phone, from the launcher (or as start says) to the map.</summary>
        sealed class Run : IDisposable
        {
            readonly StringWriter log = new StringWriter();
            public readonly Phone Phone;

            public Run(Action<Phone> start = null)
            {
                // A new process: MainActivity registers the app's services and loads a new App.
                TestApp.NewProcess();
                Xamarin.Forms.Application.Current = null;
                Phone = new Phone(typeof(MainActivity).Assembly, log);
                Phone.Start();
                try
                {
                    (start ?? (p => p.Launch()))(Phone);
                    Until(() => Map?.BindingContext is MapViewModel vm && Phone.Top is MainActivity && Preloaded(vm) && GoogleMap?.CameraPosition.Target.Latitude != 0);
                }
                catch { Dispose(); throw; }
            }

            static bool Preloaded(MapViewModel vm) => Field(Field(vm.NavigationService, "decoratee"), "meteogramView") != null;

            public string[] Lines { get { lock (log) return log.ToString().Split(Environment.NewLine); } }
            public NavigationPage Pages => Xamarin.Forms.Application.Current?.MainPage as NavigationPage;
            public MapView Map => Pages?.RootPage as MapView;
            public MapViewModel ViewModel => (MapViewModel)Map.BindingContext;
            public GoogleMap GoogleMap => Views().OfType<Android.Gms.Maps.MapView>().Select(v => (GoogleMap)Field(v, "map")).FirstOrDefault();
            public System.Collections.Generic.IEnumerable<AView> Views(AView v = null)
            {
                v ??= Phone.Top.Window.DecorView;
                return v is Android.Views.ViewGroup g ? Enumerable.Range(0, g.ChildCount).SelectMany(i => Views(g.GetChildAt(i))).Prepend(v) : new[] { v };
            }

            /// <summary>The user touches the toolbar item.</summary>
            public void Touch(string item) => ((IMenuItemController)Map.FindByName<ToolbarItem>(item)).Activate();

            /// <summary>Does it on the app's main thread, as the user's touch comes.</summary>
            public void Do(Action action) => TestApp.OnMain(action);

            public void Dispose()
            {
                var main = Phone.Top;
                Phone.Dispose();
                foreach (var name in new[] { EventBus.LanguageChangedEvent, EventBus.TemperatureChangedEvent, EventBus.WindSpeedUnitChangedEvent, EventBus.SpeedUnitChangedEvent, EventBus.TrackAddedToWidgetEvent })
                    if (main != null) MessagingCenter.Unsubscribe<object>(main, name);
                (Map?.BindingContext as MapViewModel)?.Unsubscribe();
            }
        }

        static object Field(object o, string name) => o.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(o);

        static void Until(Func<bool> condition) => Assert.True(SpinWait.SpinUntil(condition, 20000));

        static bool Near(Coordinate expected, LatLng at, double by = 0.01) => Math.Abs(at.Latitude - expected.Latitude) <= by && Math.Abs(at.Longitude - expected.Longitude) <= by;

        [Fact]
        public void MapOpensOnTheCountryThenWhereItWasLeft()
        {
            CameraPosition left;
            using (var run = new Run())
            {
                var start = run.Map.FindByName<MapWithProjection>("MyMap").LastMoveToRegion.Center;
                Assert.True(Near(LocationOnCultureProvider.getLocation(Resolver.Resolve<ILocalize>().GetTwoLetterISORegionName()), new LatLng(start.Latitude, start.Longitude), 0));
                run.Do(() => run.GoogleMap.MoveCamera(CameraUpdateFactory.NewLatLngBounds(new LatLngBounds(new LatLng(50, 19.5), new LatLng(50.2, 20.5)), 0))); // the user moves the map
                left = run.GoogleMap.CameraPosition;
            }
            using (var run = new Run())
            {
                var region = run.Map.FindByName<MapWithProjection>("MyMap").LastMoveToRegion;
                Assert.Equal((left.Target.Latitude, left.Target.Longitude, 360 / Math.Pow(2, left.Zoom)), (region.Center.Latitude, region.Center.Longitude, region.LatitudeDegrees));
                Assert.True(Near(new Coordinate(left.Target.Latitude, left.Target.Longitude), run.GoogleMap.CameraPosition.Target));
            }
        }

        [Fact]
        public void SearchedPlaceMovesTheMapThere()
        {
            using var run = new Run();
            void Search(string text, string place)
            {
                run.Do(() => run.Touch("searchToolbar"));
                AutoCompleteTextView box = null;
                Until(() => (box = run.Views().OfType<AutoCompleteTextView>().FirstOrDefault()) != null);
                run.Do(() => box.Text = text);
                Until(() => box.Adapter.Count > 0);
                Assert.Equal(place, box.Adapter.GetItem(0).ToString());
                run.Do(() => box.PerformItemClick(0));
            }
            Search("Krak", "Kraków, Poland");

            Assert.True(Near(Krakow, run.GoogleMap.CameraPosition.Target));
            Assert.Null(run.ViewModel.DalleNoContent);
            Assert.Single(run.GoogleMap.Markers);
            Search("Madr", "Madrid, Spain"); // the marker of the place found before gives way
            Assert.True(Near(new Coordinate(40.4168, -3.7038), Assert.Single(run.GoogleMap.Markers).Position));
        }

        [Theory]
        [InlineData("50.0647,19.945")]
        [InlineData(null)]
        public void MyLocationCentresTheMapOnWhereThePhoneIs(string location)
        {
            Environment.SetEnvironmentVariable("ANDROID_LOCATION", location);
            try
            {
                using var run = new Run();
                var start = run.GoogleMap.CameraPosition;
                run.Do(() => run.Touch("userLocationToolbar"));
                if (location == null)
                {
                    Until(() => Dialog.Showing.LastOrDefault()?.ContentView is Android.Views.ViewGroup alert && ((TextView)alert.GetChildAt(0)).Text == Resolver.Resolve<ILocalize>().GetString("LocationHeader"));
                    Assert.Same(start, run.GoogleMap.CameraPosition);
                }
                else Until(() => Near(Krakow, run.GoogleMap.CameraPosition.Target));
            }
            finally { Environment.SetEnvironmentVariable("ANDROID_LOCATION", null); }
        }

        /// <summary>The user taps the view (its tap recognizer, as the platform passes the touch on).</summary>
        static void Tap(View view) => ((TapGestureRecognizer)view.GestureRecognizers.Single()).SendTapped(view);

        [Fact]
        public void MenuSwitchesBetweenSettingsAndSavedTracks()
        {
            using var run = new Run();
            var menu = run.ViewModel.Settings;
            View Tab(string label) => (View)run.Map.FindByName<Label>(label).Parent;
            (Android.Views.ViewStates, Android.Views.ViewStates) Shown() => (Platform.GetRenderer((VisualElement)run.Map.FindByName<Entry>("nameEntry").Parent).View.Visibility,
                Platform.GetRenderer(run.Map.FindByName<Xamarin.Forms.ListView>("savedTracksListView")).View.Visibility); // settings, saved tracks
            run.Do(() => run.Map.IsPresented = true); // the hamburger or a swipe opens the drawer
            Assert.True(menu.IsMenuOpen);

            run.Do(() => Tap(Tab("savedTracksLabel")));
            Assert.Equal((Android.Views.ViewStates.Gone, Android.Views.ViewStates.Visible), Shown());
            Assert.Equal(Xamarin.Forms.Color.Transparent, menu.SettingsTabColor);
            run.Do(() => Tap(Tab("settingsLabel")));
            Assert.Equal((Android.Views.ViewStates.Visible, Android.Views.ViewStates.Gone), Shown());
        }

        [Fact]
        public void SavedTracksOpenTheirMeteograms()
        {
            var settings = new DalleNo.Droid.Settings();
            TrackRepository.saveTrack(Track.NewPointTrack(new PointTrack(DateTime.Now, "Home", Krakow)), false, settings);
            TrackRepository.saveTrack(Track.NewRoadTrack(new RoadTrack(DateTime.Now, "Trip", TestApp.Route, 90)), false, settings);
            using var run = new Run();
            void Open(int row)
            {
                run.Do(() => { run.Map.IsPresented = true; Tap((View)run.Map.FindByName<Label>("savedTracksLabel").Parent); });
                var rows = run.Views(Platform.GetRenderer(run.Map.FindByName<Xamarin.Forms.ListView>("savedTracksListView")).View).OfType<ViewCellRenderer.ViewCellContainer>().ToList();
                run.Do(() => rows[row].PerformClick());
            }

            Open(0);
            Until(() => run.Pages.CurrentPage is PointMeteogram);
            Assert.False(run.Map.IsPresented);
            Assert.NotEmpty(((DalleNo.ViewModel.PointMeteogram.PointMeteogramViewModel)run.Pages.CurrentPage.BindingContext).Weather);
            run.Phone.Command("back");
            Until(() => run.Pages.CurrentPage == run.Map);
            Open(1);
            Until(() => run.Pages.CurrentPage is MeteogramViewVertical);
            Assert.NotEmpty(((DalleNo.ViewModel.MeteogramViewModel.TrackMeteogramViewModel)run.Pages.CurrentPage.BindingContext).Weather);
        }

        [Fact]
        public void RouteThatCannotBeFetchedAgainIsSaidSoInTheAppsLanguage()
        {
            TrackRepository.saveTrack(Track.NewRoadTrack(new RoadTrack(DateTime.Now, "Trip", TestApp.Route, 90)), false, new DalleNo.Droid.Settings());
            using var run = new Run();
            run.Do(() => { run.Map.IsPresented = true; Tap((View)run.Map.FindByName<Label>("savedTracksLabel").Parent); });
            run.Do(() => run.Views().OfType<ViewCellRenderer.ViewCellContainer>().Single().PerformClick());
            Until(() => run.Pages.CurrentPage is MeteogramViewVertical);
            var api = Environment.GetEnvironmentVariable(ApiBase.Variable);
            Environment.SetEnvironmentVariable(ApiBase.Variable, "http://127.0.0.1:1");
            try
            {
                run.Phone.Command("click refresh");
                var header = Resolver.Resolve<ILocalize>().GetString("MeteogramLoadErrorHeaderText");
                Until(() => Dialog.Showing.Any(d => d.ContentView is Android.Views.ViewGroup alert && (alert.GetChildAt(0) as TextView)?.Text == header));
            }
            finally { Environment.SetEnvironmentVariable(ApiBase.Variable, api); }
        }

        [Fact]
        public void BackAndTheLogoLeadBackToThePlainMap()
        {
            using var run = new Run();
            string Logo() => run.Phone.Top.FindViewById<ImageView>(Resource.Id.HeaderTitle).Drawable.ResourceName;
            run.Do(() => run.Touch("searchToolbar"));
            Assert.NotNull(run.ViewModel.DalleNoContent);
            run.Phone.Command("back");
            Until(() => run.ViewModel.DalleNoContent == null);
            run.Do(() => run.Map.IsPresented = true);
            run.Do(() => run.Phone.Click("HeaderTitle"));
            Assert.False(run.Map.IsPresented);

            Resolver.Resolve<INavigationService>().NavigateToPointMeteogramView(Krakow, run.ViewModel.Settings.AppState, "Home", CancellationToken.None).Wait();
            Until(() => run.Pages.CurrentPage is PointMeteogram && Logo() == "dallenologo");
            run.Do(() => run.Phone.Click("HeaderTitle"));
            Until(() => run.Pages.CurrentPage == run.Map);
            Until(() => Logo() == "menu");
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void WidgetOpensItsFullMeteogram(bool point)
        {
            // A route put on the widget in miles, opened after a switch to kilometres.
            var (path, rows) = TestApp.RouteForecast(miles: true);
            WidgetRepository.saveWidgetData(point ? WidgetData.NewPointWidget(new PointTrack(DateTime.Now, "Home", Krakow), rows.Select(Services.ConvertUiEntry))
                : WidgetData.NewTrackWidget(new RoadTrack(DateTime.Now, "Trip", TestApp.Route, 60), rows.Select(Services.ConvertUiEntry), RoadPath.NewPath(path, SpeedUnit.Mile)), new DalleNo.Droid.Settings());
            DalleNo.SharedKernel.Generic.Settings.SettingsRepository.saveSpeedUnit(new DalleNo.Droid.Settings(), SpeedUnit.Kilometer);
            using var run = new Run(phone =>
            {
                phone.PlaceWidget();
                Until(() => phone.Widget != null);
                phone.Command("click widget_loc_name");
            });
            Until(() => run.Pages.CurrentPage?.GetType() == (point ? typeof(PointMeteogram) : typeof(MeteogramViewVertical)));
            Assert.Contains(point ? "activity: StartPointMeteogramActivity" : "activity: StartTrackMeteogramActivity", run.Lines);
            if (!point)
                Assert.Equal(path.Select(p => Math.Round(Distance.NewDistance(p.Item3, SpeedUnit.Mile).GetValueIn(SpeedUnit.Kilometer), 9)), // as stored in text
                    ((DalleNo.ViewModel.MeteogramViewModel.TrackMeteogramViewModel)run.Pages.CurrentPage.BindingContext).Weather.Select(r => Math.Round(r.Record.Distance.Item1, 9)));
        }
    }
}
