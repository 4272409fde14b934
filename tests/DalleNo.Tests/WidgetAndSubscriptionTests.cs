using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DalleNo.Meteogram;
using DalleNo.Meteogram.UI;
using DalleNo.SharedKernel;
using DalleNo.Subscriptions;
using DalleNo.Widget;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Xunit;

namespace DalleNo.Tests
{
    public class WidgetAndSubscriptionTests
    {
        static readonly Color White = new Color(1.0, 1.0, 1.0, 1.0, 1.0, 0.0, 0.0);
        static readonly DateTime Now = new DateTime(2024, 5, 6, 14, 20, 0);
        static DateTime At(int hour) => new DateTime(2024, 5, 6, 0, 0, 0).AddHours(hour);
        static readonly Coordinate A = new Coordinate(52.1, 21.0), B = new Coordinate(52.2, 21.1), C = new Coordinate(52.3, 21.2);

        static WidgetWeatherEntry Entry(int hour, string distance = "0") =>
            new WidgetWeatherEntry(new DateEntry("Mon", new[] { new Span(hour + ".", 12), new Span("00", 10) }, At(hour)), "sun.png",
                new WidgetTemperatureEntry(hour + "°", White, new ArgbColor(1.0, 0.5, 0.25, 0.0), hour, hour), "n.png", "5", "m/s", 5, 1013, "1013 hPa", "rain.png", distance, "mph", White);

        static PointWeatherEntryForUI Forecast(int hour, double celsius) =>
            new PointWeatherEntryForUI(new DateEntry("Mon", new Span[0], At(hour)), new TemperatureEntryForUI(celsius + "°", White, new ArgbColor(1.0, 1.0, 0.0, 0.0)), "rain.png", White, "1000 hPa", "cloud.png", "s.png",
                new PointMeteogramBuilder.PointWeatherRecord(At(hour), Temperature.NewTemperature(celsius, TemperatureUnit.Celsius), Pressure.NewPressure(1000.0), WindSpeed.NewWindSpeed(5.0, WindSpeedUnit.MeterPerSecond), "S", "sun", TimeOfDay.Day, null));

        static WidgetData Point(params int[] hours) => WidgetData.NewPointWidget(new PointTrack(At(1), "Home", A), hours.Select(h => Entry(h)).ToArray());

        static WidgetData Track() => WidgetData.NewTrackWidget(new RoadTrack(At(1), "Route", new[] { A, B, C }, 50),
            new[] { Entry(14, "0"), Entry(15, "50"), Entry(16, "100") },
            RoadPath.NewPath(new[] { Tuple.Create(A, At(14), 0.0), Tuple.Create(B, At(15), 50.0), Tuple.Create(C, At(16), 100.0) }, SpeedUnit.Mile));

        static string Describe(WidgetWeatherEntry e) =>
            $"{e.Date.Date} {string.Join("|", e.Date.Hour.Select(s => s.Text + s.FontSize))} {e.Date.FullDate:yyyy-MM-dd HH:mm:ss.fffffff} {e.Weather} {e.Temperature.TemperatureText} {e.Temperature.TemperatureCelsius} {e.Temperature.TemperatureColorRef.G} {e.Wind} {e.Pressure} {e.Distance}";

        static WidgetData Some(WidgetRepository.WidgetOption option) => ((WidgetRepository.WidgetOption.Some)option).Item;

        static Func<Coordinate, DateTime, Result<PointWeatherEntryForUI[], string>> Provider(List<Coordinate> asked, params PointWeatherEntryForUI[] forecasts) =>
            (position, time) => { asked.Add(position); return forecasts.Length == 0 ? Result<PointWeatherEntryForUI[], string>.NewFailure("offline") : Result<PointWeatherEntryForUI[], string>.NewSuccess(forecasts); };

        static IEnumerable<WidgetWeatherEntry> Entries(WidgetData d) => d is WidgetData.TrackWidget t ? t.Item2 : ((WidgetData.PointWidget)d).Item2;

        [Theory]
        [InlineData(false, "Home")]
        [InlineData(true, "Route")]
        public void PointAndTrackWidgetsAreSavedAndReadBack(bool track, string name)
        {
            var settings = new MemorySettings();
            WidgetData saved = track ? Track() : Point(15, 16);
            WidgetRepository.saveWidgetData(saved, settings);
            WidgetData read = Some(WidgetRepository.getWidgetData(settings));
            Assert.Equal((!track, track), (read.IsPointWidget, read.IsTrackWidget));
            Assert.Equal(saved, read);
            Assert.Equal(name, read.Name());
            Assert.Equal(Entries(saved).Select(Describe), Entries(read).Select(Describe));
        }

        [Theory]
        [InlineData(14, 15)]   // the first row later than now
        [InlineData(15, 16)]   // a row timed exactly now is passed over
        [InlineData(17, 16)]   // all rows past: the last one
        public void FirstEntryIsTheNextRowByTime(int nowHour, int expectedHour)
        {
            Assert.Equal(At(expectedHour), Point(14, 15, 16).FirstEntry(At(nowHour)).Date.FullDate);
        }

        [Fact]
        public void PointWidgetStartingAtTheNextHourIsNotRefetched()
        {
            var asked = new List<Coordinate>();
            Assert.False(Services.updateWidgetData(Point(15, 16), Provider(asked, Forecast(15, 1)), 6, 15, Now).IsSome);
            Assert.Empty(asked);
        }

        [Fact]
        public void PointWidgetIsRefreshedFromTheForecast()
        {
            var asked = new List<Coordinate>();
            WidgetData updated = Some(Services.updateWidgetData(Point(13, 14), Provider(asked, Forecast(15, 21.7), Forecast(16, -3.7)), 6, 14, Now));
            Assert.Equal(new[] { A }, asked);
            Assert.Equal(new[] { "21.7° 22", "-3.7° -4" }, ((WidgetData.PointWidget)updated).Item2.Select(e => e.Temperature.TemperatureText + " " + e.Temperature.TemperatureCelsius));
            Assert.Equal(new[] { At(15), At(16) }, ((WidgetData.PointWidget)updated).Item2.Select(e => e.Date.FullDate));
        }

        [Theory]
        [InlineData(new[] { 13, 14, 15, 16 }, 2)]
        [InlineData(new[] { 13, 14, 15 }, 0)]   // one upcoming row is not enough
        public void FailedPointFetchKeepsOnlyUpcomingRows(int[] hours, int expectedRows)
        {
            var option = Services.updateWidgetData(Point(hours), Provider(new List<Coordinate>()), 6, 14, Now);
            Assert.Equal(expectedRows, option.IsSome ? ((WidgetData.PointWidget)Some(option)).Item2.Count() : 0);
        }

        [Theory]
        [InlineData(16, true)]    // displayed row later than the next hour: nothing to do
        [InlineData(15, false)]   // fetch fails: the track widget is dropped
        public void TrackWidgetIsNotUpdated(int hourDisplayed, bool forecastAvailable)
        {
            var provider = forecastAvailable ? Provider(new List<Coordinate>(), Forecast(15, 1)) : Provider(new List<Coordinate>());
            Assert.False(Services.updateWidgetData(Track(), provider, 6, hourDisplayed, Now).IsSome);
        }

        [Fact]
        public void TrackWidgetTakesTheForecastOfTheNextPointAndKeepsDistances()
        {
            var asked = new List<Coordinate>();
            WidgetData updated = Some(Services.updateWidgetData(Track(), Provider(asked, Forecast(14, 10), Forecast(15, 11), Forecast(16, 12)), 6, 15, Now));
            Assert.Equal(new[] { B }, asked);
            Assert.Equal(new[] { "10° 0 mph", "11° 50 mph", "12° 100 mph" }, ((WidgetData.TrackWidget)updated).Item2.Select(e => e.Temperature.TemperatureText + " " + e.Distance + " " + e.DistanceUnit));
        }

        [Fact]
        public void TrackWidgetPastItsEndRefreshesOnlyTheLastRow()
        {
            var asked = new List<Coordinate>();
            WidgetData updated = Some(Services.updateWidgetData(Track(), Provider(asked, Forecast(17, 30), Forecast(18, 31)), 6, 16, At(17)));
            Assert.Equal(new[] { C }, asked);
            Assert.Equal(new[] { "14° 0 mph", "15° 50 mph", "30° 100 mph" }, ((WidgetData.TrackWidget)updated).Item2.Select(e => e.Temperature.TemperatureText + " " + e.Distance + " " + e.DistanceUnit));
        }

        class FakeBilling : IInAppBilling
        {
            public IReadOnlyList<Purchase> Purchases = new Purchase[0];
            public int Response;
            public readonly List<string> Calls = new List<string>();
            public Task Connect() { Calls.Add("Connect"); return Task.CompletedTask; }
            public Task<IReadOnlyList<Product>> QueryInventory(IEnumerable<string> skus, string itemType)
            {
                Calls.Add("Query " + itemType);
                return Task.FromResult<IReadOnlyList<Product>>(skus.Select(id => new Product(id, "t", "d", "9.99", itemType, White, null)).ToList());
            }
            public Task<int> BuyProduct(string productId, string itemType, object developerPayload) { Calls.Add($"Buy {productId} {itemType} {developerPayload}"); return Task.FromResult(Response); }
            public Task<IReadOnlyList<Purchase>> GetPurchases(string itemType) { Calls.Add("Purchases " + itemType); return Task.FromResult(Purchases); }
            public void Disconnect() => Calls.Add("Disconnect");
            public void Restore() { }
        }

        [Fact]
        public void ProductsAreQueriedAsSubscriptions()
        {
            var billing = new FakeBilling();
            var products = FSharpAsync.RunSynchronously(Purchasing.getProducts(billing, new[] { "month", "year" }), null, null);
            Assert.Equal(new[] { "month", "year" }, products.Select(p => p.ProductIdentifier));
            Assert.Equal(new[] { "Connect", "Query subs", "Disconnect" }, billing.Calls);
        }

        [Theory]
        [InlineData(0, true)]    // bought
        [InlineData(1, false)]   // cancelled by the user
        public void BuyingReportsTheStoreResponse(int response, bool bought)
        {
            var billing = new FakeBilling { Response = response };
            var product = new Product("year", "Year", "d", "9.99", "subs", White, "payload");
            Result<Product, int> result = FSharpAsync.RunSynchronously(Purchasing.buy(billing, product), null, null);
            Assert.Equal(new[] { "Connect", "Buy year subs payload", "Disconnect" }, billing.Calls);
            if (bought) Assert.Same(product, ((Result<Product, int>.Success)result).Item);
            else Assert.Equal(response, ((Result<Product, int>.Failure)result).Item);
        }

        [Theory]
        [InlineData(false, new[] { 0 }, 1, 0)]     // bought
        [InlineData(false, new[] { 1, 1 }, 0, 1)]  // cancelled
        [InlineData(false, new int[0], 0, 0)]      // none
        [InlineData(true, new[] { 1 }, 1, 1)]      // premium until the store says cancelled
        [InlineData(true, new[] { 0, 1 }, 1, 0)]
        public async Task CheckPurchasesFollowsTheStore(bool premium, int[] states, int toPremium, int toNormal)
        {
            var billing = new FakeBilling { Purchases = states.Select(s => new Purchase("p", "o", "pkg", "year", s, 0L, "tok")).ToList() };
            int premiumCalls = 0, normalCalls = 0;
            await Evaluation.checkPurchases(billing, premium ? FSharpOption<bool>.Some(true) : null, () => premiumCalls++, () => normalCalls++);
            Assert.Equal((toPremium, toNormal), (premiumCalls, normalCalls));
            Assert.Equal(new[] { "Connect", "Purchases subs", "Disconnect" }, billing.Calls);
        }
    }
}
