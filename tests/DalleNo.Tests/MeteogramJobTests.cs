using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading;
using DalleNo.SharedKernel;
using DalleNo.ViewModel;
using DalleNo.ViewModel.Dialogs;
using DalleNo.ViewModel.PointMeteogram;
using DalleNo.Views;
using DalleNo.Widget;
using Microsoft.FSharp.Core;
using Xamarin.Forms;
using XLabs.Ioc;
using Xunit;
using Meteogram2 = DalleNo.ViewModel.MeteogramViewModel.TrackMeteogramViewModel;
using MapViewModel = DalleNo.ViewModel.ViewModels.MapViewModel;
using Kernel = DalleNo.SharedKernel.Generic.Settings.SettingsRepository;

namespace DalleNo.Tests
{
    /// <summary>The map's dialogs (forecast, track mode) and the route meteogram, through their own commands, over the web API stand-in.</summary>
    [Collection("WebApis")]
    public class MeteogramJobTests : IDisposable
    {
        /// <summary>The renderer's projection, here screen x, y read as longitude, latitude.</summary>
        class Projection : ViewModel.ViewModels.IScreenCoordsToLocationConverter
        {
            public List<Coordinate> Convert(List<Point> points) => points.Select(p => new Coordinate(p.Y, p.X)).ToList();
        }

        static IHttpClientPool Http => Resolver.Resolve<IHttpClientPool>();
        static readonly Coordinate Krakow = new Coordinate(50.0647, 19.945), Madrid = new Coordinate(40.4168, -3.7038);
        static readonly List<Coordinate> Flight = new List<Coordinate> { Krakow, new Coordinate(48.1351, 11.582), Madrid };
        readonly TestApp app = new TestApp();

        public void Dispose() => app.Dispose();

        // The app's map, wired as MapView.OnAppearing wires it (its dialogs made when first shown, not preloaded on another
        // thread) and as the map's renderer hands it the projection and the drawing layer.
        MapViewModel Map(bool premium)
        {
            var view = (MapView)((NavigationPage)app.Start().MainPage).RootPage;
            var map = app.Map;
            map.MapController = view;
            map.NavigationService = Resolver.Resolve<INavigationService>();
            map.EraseDrawingListener = Calls.Of<IEraseDrawingListener>(out _);
            map.ScreenCoordsToLocationConverter = new Projection();
            map.Settings.AppState.Premium = premium;
            map.Settings.AppState.CurrentSpeed = 800; // a plane, as the track mode slider leaves it
            return map;
        }

        // The route meteogram the app's navigation shows for the flight.
        Meteogram2 Open(bool premium)
        {
            app.Start();
            Resolver.Resolve<INavigationService>().NavigateToMeteogramView(Flight, new AppState(app.Settings) { Premium = premium, CurrentSpeed = 800 }, "", CancellationToken.None).Wait();
            return app.Shown<Meteogram2>();
        }

        // The temperatures Meteogram2.From gives for the points, with the form posted as NavigationService posts it.
        IEnumerable<string> Expected(bool premium, IEnumerable<Coordinate> points)
        {
            var made = Meteogram2.From(async form => await (await Http.Get().PostAsync("https://api.worldweatheronline.com/premium/v1/weather.ashx",
                    new FormUrlEncodedContent(form.Select(t => new KeyValuePair<string, string>(t.Item1, t.Item2))))).Content.ReadAsStringAsync(),
                Http.Get().GetStringAsync, new AppState(app.Settings) { Premium = premium, CurrentSpeed = 800 }, points, FSharpOption<string>.None);
            return Temperatures(((Result<Tuple<Meteogram2, IEnumerable<Tuple<Coordinate, DateTime, double>>>, MeteogramViewModel.MeteogramCreationError>.Success)made).Item.Item1);
        }

        static IEnumerable<string> Temperatures(Meteogram2 vm) => vm.Weather.Select(w => w.Temperature.TemperatureText);

        void Await(Calls calls, string name) => Assert.True(SpinWait.SpinUntil(() => calls.Last(name) != null, 20000));

        [Fact]
        public void DrawnRouteOpensItsMeteogramAfterTheAdForFreeUsers()
        {
            var map = Map(false);
            ((ViewModel.ViewModels.IDrawingFinishedListener)map).DrawingFinished(Flight.Select(c => new Point(c.Longitude, c.Latitude)).ToList());
            var dialog = Assert.IsType<ShowForecastDialog>(map.DalleNoContent);
            ((ShowForecastDialogViewModel)dialog.BindingContext).ShowForecastCommand.Execute(null);

            var meteogram = app.Shown<Meteogram2>();
            Assert.NotEmpty(meteogram.Weather);
            Assert.NotNull(app.Ads.Last("DisplayTrackMeteogramAd"));
            Await(app.Logger, "TrackMeteogramDisplayed");
            Assert.Equal(Flight.Select(c => string.Format(CultureInfo.InvariantCulture, "{0:F6},{1:F6}", c.Latitude, c.Longitude)), (string[])app.Logger.Last("TrackMeteogramDisplayed")[0]);
            Assert.Null(map.DalleNoContent);
            Await(app.Spinner, "HideSpinner");
        }

        [Fact]
        public void TappedPlaceOpensItsMeteogramWithoutAdForPremiumUsers()
        {
            var map = Map(true);
            map.CurrentPosition = Madrid;
            map.ShowPointForecastCommand.Execute(null);
            var dialog = Assert.IsType<ShowForecastDialog>(map.DalleNoContent);
            ((ShowForecastDialogViewModel)dialog.BindingContext).ShowForecastCommand.Execute(null);

            Assert.NotEmpty(app.Shown<PointMeteogramViewModel>().Weather);
            Await(app.Spinner, "HideSpinner");
            Assert.Null(app.Ads.Last("DisplayPointMeteogramAd"));
            Assert.NotNull(app.Logger.Last("PointMeteogramDisplayed"));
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
            Assert.True(Kernel.getTrackMode(app.Settings).IsBike);
            Assert.Equal(42, vm.AppState.CurrentSpeed);
            Assert.Equal(42, Kernel.getSpeed(app.Settings));
            vm.CloseTrackModeDialogCommand.Execute(null);
            Assert.Null(map.DalleNoContent);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void RefreshFetchesTheRouteAgainAfterTheAdForFreeUsers(bool premium)
        {
            var vm = Open(premium);
            var shown = vm.Weather;
            vm.RefreshMeteogramCommand.Execute(null);
            Await(app.Spinner, "HideSpinner");
            Assert.Equal(!premium, app.Ads.Last("DisplayRefreshTrackMeteogramAd") != null);
            Assert.NotSame(shown, vm.Weather);
            Assert.Equal(Expected(premium, Flight), Temperatures(vm));
        }

        [Fact]
        public void CancelledShareLeavesTheMeteogramIdle()
        {
            var vm = Open(true);
            vm.ShareMeteogramCommand.Execute(null);
            ((Action)app.NamePopup()[3])();
            Assert.False(vm.IsRefreshing);
            Assert.Null(app.Share.Last("Share"));
        }

        [Fact]
        public void ReverseGivesTheForecastForTheWayBack()
        {
            var vm = Open(true);
            vm.ReverseMeteogramCommand.Execute(null);
            Await(app.Spinner, "HideSpinner");
            Assert.Equal(Expected(false, Enumerable.Reverse(Flight)), Temperatures(vm));
            Assert.NotEqual(Expected(true, Flight), Temperatures(vm));
            Assert.NotNull(app.Logger.Last("MeteogramReversed"));
        }

        [Fact]
        public void AddToWidgetPutsTheRouteForecastOnTheWidget()
        {
            var vm = Open(false);
            bool announced = false;
            MessagingCenter.Subscribe<object>(this, EventBus.TrackAddedToWidgetEvent, _ => announced = true);
            vm.AddWidgetCommand.Execute(null);
            Assert.Equal("AddTrackWidgetDialogHeaderText", app.NamePopup()[0]);
            app.Ok("Flight");
            MessagingCenter.Unsubscribe<object>(this, EventBus.TrackAddedToWidgetEvent);

            var widget = (WidgetData.TrackWidget)((WidgetRepository.WidgetOption.Some)WidgetRepository.getWidgetData(app.Settings)).Item;
            Assert.Equal(("Flight", 800), (widget.Item1.name, widget.Item1.Speed));
            Assert.Equal(vm.Weather.Select(r => r.Date.FullDate), widget.Item2.Select(e => e.Date.FullDate));
            Assert.True(announced);
            Assert.Equal(new object[] { "MeteogramInformation", "WidgetAddedSuccessText" }, app.Popups.Last("DisplayAlert"));
        }
    }
}
