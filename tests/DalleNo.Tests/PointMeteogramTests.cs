using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DalleNo.ExternalAPIs;
using DalleNo.Meteogram.UI;
using DalleNo.SharedKernel;
using DalleNo.ViewModel;
using DalleNo.ViewModel.PointMeteogram;
using DalleNo.Widget;
using Microsoft.FSharp.Core;
using Xamarin.Forms;
using XLabs.Ioc;
using Xunit;

namespace DalleNo.Tests
{
    /// <summary>The point meteogram (forecast of a tapped place) through its view model's toolbar commands, over the web API stand-in.</summary>
    [Collection("WebApis")]
    public class PointMeteogramTests
    {
        static readonly Coordinate Krakow = new Coordinate(50.0647, 19.945);
        readonly TestApp app = new TestApp();

        // As NavigationService.NavigateToPointMeteogramView does: the place's forecast, then the view model over it.
        PointMeteogramViewModel Open(bool premium, FSharpOption<string> savedName)
        {
            var rows = PointMeteogramUIBuilder.buildFor(Krakow, TemperatureUnit.Celsius, WindSpeedUnit.MeterPerSecond,
                WorldWeatherOnlineAPI.createProviderForOnePlace(SettingsRepository.getLanguage(""), Resolver.Resolve<IHttpClientPool>().Get().GetStringAsync), DateTime.Now);
            var vm = new PointMeteogramViewModel(((Result<List<PointWeatherEntryForUI>, WorldWeatherOnlineAPI.Error>.Success)rows).Item,
                Krakow, TemperatureUnit.Celsius, WindSpeedUnit.MeterPerSecond, "Ann", savedName, premium);
            vm.Settings = app.Settings;
            return vm;
        }

        void Refresh(PointMeteogramViewModel vm)
        {
            vm.RefreshMeteogramCommand.Execute(null);
            Assert.True(SpinWait.SpinUntil(() => app.Spinner.Last("HideSpinner") != null, 20000));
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
            Assert.Equal(!premium, app.Ads.Last("DisplayRefreshPointMeteogramAd") != null);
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
            Assert.Equal(new object[] { "MeteogramLoadErrorHeaderText", "MeteogramLoadErrorBodyText" }, app.Popups.Last("DisplayAlertTimeout"));
        }

        [Fact]
        public void UnreadableForecastHidesTheSpinnerAndSaysItFailed()
        {
            app.Start();
            string api = Environment.GetEnvironmentVariable(ApiBase.Variable);
            Environment.SetEnvironmentVariable(ApiBase.Variable, api + "/maps/api/place/autocomplete/json?input=Krak&then="); // answers with places
            try { Resolver.Resolve<INavigationService>().NavigateToPointMeteogramView(Krakow, new AppState(app.Settings), "", CancellationToken.None).Wait(); }
            finally { Environment.SetEnvironmentVariable(ApiBase.Variable, api); }
            Assert.True(SpinWait.SpinUntil(() => app.Popups.Last("DisplayAlert") != null, 20000));
            Assert.Equal(new object[] { "MeteogramFailedHeader", "MeteogramFailedBody" }, app.Popups.Last("DisplayAlert"));
            Assert.NotNull(app.Spinner.Last("HideSpinner"));
        }

        [Fact]
        public void SaveKeepsThePlaceAsAPointTrack()
        {
            var vm = Open(false, null);
            bool announced = false;
            MessagingCenter.Subscribe<object>(this, "TrackSaved", _ => announced = true);
            vm.SaveMeteogramCommand.Execute(null);
            DateTime first = vm.Weather.First().Date.FullDate, last = vm.Weather.Last().Date.FullDate;
            Assert.Equal(new object[] { "SaveTrackMeteogramDialogHeaderText", $"Ann {first:dd.MM.yyyy} - {last:dd.MM.yyyy}" }, app.NamePopup().Take(2));
            app.Ok("Home");
            MessagingCenter.Unsubscribe<object>(this, "TrackSaved");

            var saved = ((Track.PointTrack)Assert.Single(TrackRepository.getTracks(app.Settings))).Item;
            Assert.Equal(("Home", Krakow.Latitude, Krakow.Longitude), (saved.name, saved.Position.Latitude, saved.Position.Longitude));
            Assert.True(announced);
            Assert.Equal(new object[] { "MeteogramInformation", "TrackSavedBodyText" }, app.Popups.Last("DisplayAlert"));
        }

        [Fact]
        public void AddToWidgetPutsThePlaceForecastOnTheWidget()
        {
            var vm = Open(false, FSharpOption<string>.Some("Office"));
            bool announced = false;
            MessagingCenter.Subscribe<object>(this, EventBus.TrackAddedToWidgetEvent, _ => announced = true);
            vm.AddWidgetCommand.Execute(null);
            Assert.Equal("Office", app.NamePopup()[1]);
            app.Ok("Office");
            MessagingCenter.Unsubscribe<object>(this, EventBus.TrackAddedToWidgetEvent);

            var widget = (WidgetData.PointWidget)((WidgetRepository.WidgetOption.Some)WidgetRepository.getWidgetData(app.Settings)).Item;
            Assert.Equal("Office", widget.Name());
            Assert.Equal(vm.Weather.Select(r => r.Date.FullDate), widget.Item2.Select(e => e.Date.FullDate));
            Assert.True(announced);
            Assert.NotNull(app.Logger.Last("PointAddedToWidget"));
        }

        [Fact]
        public void ShareSendsTheNamedForecastWithItsDates()
        {
            var vm = Open(false, null);
            vm.ShareMeteogramCommand.Execute(null);
            Assert.Equal("EnterMeteogramNameHeader", app.NamePopup()[0]);
            app.Ok("Trip");
            Assert.Equal(new object[] { "Ann", "Trip", vm.Weather.First().Date.FullDate, vm.Weather.Last().Date.FullDate }, app.Share.Last("Share").Take(4));
        }
    }
}
