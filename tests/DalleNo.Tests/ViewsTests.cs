using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DalleNo.ExternalAPIs;
using DalleNo.Meteogram.UI;
using DalleNo.SharedKernel;
using DalleNo.ViewModel;
using DalleNo.ViewModel.PointMeteogram;
using DalleNo.Views;
using DalleNo.Views.Details;
using Microsoft.FSharp.Core;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml.Diagnostics;
using XLabs.Ioc;
using Xunit;
using MeteogramVM = DalleNo.ViewModel.MeteogramViewModel.TrackMeteogramViewModel;

namespace DalleNo.Tests
{
    // The pages as the app builds them: App's MapView, NavigationService's meteogram pages, and the row popups a tap opens.
    [Collection("Resolver")]
    public class ViewsTests : IDisposable
    {
        static readonly List<string> Failures = new List<string>();
        static readonly DateTime Now = DateTime.Now;
        readonly TestApp app = new TestApp();

        static ViewsTests() => BindingDiagnostics.BindingFailed += (_, e) => Failures.Add(string.Format(e.Message, e.MessageArgs));

        public ViewsTests() => Failures.Clear();

        public void Dispose() => app.Dispose();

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
            var map = (MapView)((NavigationPage)app.Start().MainPage).RootPage;
            map.SendAppearing();

            var vm = Assert.IsType<ViewModel.ViewModels.MapViewModel>(map.BindingContext);
            Assert.Same(vm.Settings, map.Master.BindingContext);
            Assert.Contains("Einstellungen", Texts(map.Master));
            Assert.Empty(Failures);
        }

        [Fact]
        public async Task RouteMeteogramAndItsRowDetailsBind()
        {
            var main = (NavigationPage)app.Start().MainPage;
            var (path, rows) = TestApp.RouteForecast();
            // As App.OnResume reopens a finished route.
            var vm = new MeteogramVM(RoadPath.NewPath(path, SpeedUnit.Kilometer), rows, TestApp.Route, new AppState(app.Settings), FSharpOption<string>.Some("Trip"), FSharpOption<IEnumerable<Coordinate>>.None);
            var navigation = Resolver.Resolve<INavigationService>();
            navigation.PreloadMeteogramView();
            await navigation.NavigateToMeteogramViewWithVM(vm);
            var page = Assert.IsType<MeteogramViewVertical>(main.CurrentPage);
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
            var rows = ((Result<List<PointWeatherEntryForUI>, WorldWeatherOnlineAPI.Error>.Success)PointMeteogramUIBuilder.buildFor(TestApp.Route[0], TemperatureUnit.Celsius, WindSpeedUnit.KilometerPerHour,
                FSharpFunc<Coordinate, Result<WeatherRecord[], WorldWeatherOnlineAPI.Error>>.FromConverter(c => TestApp.Success(Enumerable.Range(0, 96).Select(h => TestApp.Forecast(Tuple.Create(c, Now.Date.AddHours(h)))))), Now)).Item;
            // As NavigationService.NavigateToPointMeteogramView builds it.
            var vm = new PointMeteogramViewModel(rows, TestApp.Route[0], TemperatureUnit.Celsius, WindSpeedUnit.KilometerPerHour, "Ann", FSharpOption<string>.None, false) { Settings = app.Settings };
            var page = new PointMeteogram(vm);
            await app.Start().MainPage.Navigation.PushAsync(page);
            page.SendAppearing();

            Assert.Same(rows, page.FindByName<ListView>("verticalList").ItemsSource);
            var details = Assert.IsType<MeteogramRowDetailsView>(await TapFirstRow(page));
            Assert.Contains(rows[0].Temperature.TemperatureText, Texts(details));
            Assert.Empty(Failures);
        }
    }
}
