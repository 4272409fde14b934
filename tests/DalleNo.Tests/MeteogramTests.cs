using System;
using System.Collections.Generic;
using System.Linq;
using DalleNo.ExternalAPIs;
using DalleNo.Meteogram;
using DalleNo.Meteogram.UI;
using DalleNo.SharedKernel;
using Microsoft.FSharp.Core;
using Xunit;

namespace DalleNo.Tests
{
    public class MeteogramTests
    {
        static readonly DateTime Start = new DateTime(2024, 5, 1, 10, 30, 0);
        // Two legs of one degree of longitude on the equator: 222.39 km, 138.19 miles.
        static readonly Coordinate[] Route = { new Coordinate(0, 0), new Coordinate(0, 1), new Coordinate(0, 2) };

        static string Case(RoadPath p) => p.IsTooShort ? "TooShort" : p.IsTooLong ? "TooLong" : "Path";

        /// <summary>24 km/h of wind stored in m/s, as the weather API gives it; sun up from 6:00 to 20:00.</summary>
        static WeatherRecord Forecast(DateTime date, double celsius) =>
            new WeatherRecord(date, Temperature.NewTemperature(celsius, TemperatureUnit.Celsius), Pressure.NewPressure(1013), WindSpeed.NewWindSpeed(24 / 3.6, WindSpeedUnit.MeterPerSecond), "N", 113,
                new DayInformation(date.Date.AddHours(6), date.Date.AddHours(20)), new WeatherRecordDetails(Temperature.NewTemperature(celsius, TemperatureUnit.Celsius), "Sunny", 10, 0.0, 5, 0));

        static readonly Result<WeatherRecord[], WorldWeatherOnlineAPI.Error> Timeout = Result<WeatherRecord[], WorldWeatherOnlineAPI.Error>.NewFailure(WorldWeatherOnlineAPI.Error.Timeout);

        [Fact]
        public void RouteIsWalkedAlongTheHourTemplateInKilometres()
        {
            var path = (RoadPath.Path)TrackMeteogramTemplateBuilder.buildInKilometers(Route, Start, 60);
            var rows = path.Item1.ToArray();
            Assert.True(path.Item2.IsKilometer);
            Assert.Equal(HourTemplateBuilder.getHours(Start).Take(5), rows.Select(r => r.Item2));
            Assert.Equal(new[] { 30.0, 90, 150, 210, 222.39 }, rows.Select(r => Math.Round(r.Item3, 2)));
            Assert.Equal(90 / 111.195, rows[1].Item1.Longitude, 3);
            Assert.Equal(Route[2], rows[4].Item1);
        }

        [Theory]
        [InlineData(false, 500, "TooShort")]
        [InlineData(false, 440, "Path")]
        [InlineData(false, 3.1, "TooLong")]
        [InlineData(false, 3.2, "Path")]
        [InlineData(true, 280, "TooShort")]
        [InlineData(true, 270, "Path")]
        [InlineData(true, 1.9, "TooLong")]
        [InlineData(true, 2.0, "Path")]
        public void RouteMustEndAfterTheFirstAndByTheLastTemplateHour(bool miles, double speed, string expected)
        {
            // Template hours run from 11:00 to 09:00 three days later: 0.5 h to 70.5 h after the start.
            Assert.Equal(expected, Case(miles ? TrackMeteogramTemplateBuilder.buildInMiles(Route, Start, speed) : TrackMeteogramTemplateBuilder.buildInKilometers(Route, Start, speed)));
        }

        [Fact]
        public void RouteMeteogramHasTheProvidersForecastForEachPointInTheUsersUnits()
        {
            var path = ((RoadPath.Path)TrackMeteogramTemplateBuilder.buildInMiles(Route, Start.AddHours(8), 60)).Item1.ToArray();
            Tuple<Coordinate, DateTime>[] asked = null;
            var provider = FSharpFunc<IEnumerable<Tuple<Coordinate, DateTime>>, Result<WeatherRecord[], WorldWeatherOnlineAPI.Error>>.FromConverter(points =>
            {
                asked = points.ToArray();
                return Result<WeatherRecord[], WorldWeatherOnlineAPI.Error>.NewSuccess(asked.Select(p => Forecast(p.Item2, 20)).ToArray());
            });
            var result = TrackMeteogramUIBuilder.buildFor(TemperatureUnit.Fahrenheit, WindSpeedUnit.KilometerPerHour, SpeedUnit.Mile, path, provider);
            var rows = ((Result<List<WeatherEntryForUI>, WorldWeatherOnlineAPI.Error>.Success)result).Item;
            Assert.Equal(path.Select(p => Tuple.Create(p.Item1, p.Item2)), asked);
            Assert.Equal(path.Select(p => p.Item2), rows.Select(r => r.Date.FullDate));
            Assert.Equal(path.Select(p => p.Item3), rows.Select(r => r.Record.Distance.Item1));
            Assert.All(rows, r => Assert.True(r.Record.Distance.Item2.IsMile));
            Assert.All(rows, r => Assert.Equal("68", r.Temperature.TemperatureText));
            Assert.All(rows, r => Assert.Equal(24, (int)r.Record.WindSpeed.Item1));
            Assert.All(rows, r => Assert.Equal(Formatting.getTemperatureColor(20), r.Temperature.TemperatureColor));
            // 19:00 is before sunset, 21:00 after.
            Assert.Equal(new[] { "sun.png", "moon.png", "moon.png" }, rows.Select(r => r.WeatherImage));
        }

        [Fact]
        public void PointMeteogramKeepsTheTemplateHoursOfTheProvidersForecastInTheUsersUnits()
        {
            var position = new Coordinate(52.2, 21.0);
            Coordinate asked = null;
            var provider = FSharpFunc<Coordinate, Result<WeatherRecord[], WorldWeatherOnlineAPI.Error>>.FromConverter(c =>
            {
                asked = c;
                return Result<WeatherRecord[], WorldWeatherOnlineAPI.Error>.NewSuccess(Enumerable.Range(0, 96).Select(h => Forecast(Start.Date.AddHours(h), h % 24)).ToArray());
            });
            var result = PointMeteogramUIBuilder.buildFor(position, TemperatureUnit.Kelvin, WindSpeedUnit.MeterPerSecond, provider, Start);
            var rows = ((Result<List<PointWeatherEntryForUI>, WorldWeatherOnlineAPI.Error>.Success)result).Item;
            Assert.Same(position, asked);
            Assert.Equal(HourTemplateBuilder.getHoursForPointMeteogram(Start), rows.Select(r => r.Date.FullDate));
            Assert.All(rows, r => Assert.Equal(r.Date.FullDate.Hour + 273.15, r.Record.Temperature.Item1, 6));
            Assert.All(rows, r => Assert.Equal(6.67, r.Record.WindSpeed.Item1));
            Assert.All(rows, r => Assert.Equal("1013", r.PressureText));
        }

        [Fact]
        public void FailingProvidersErrorIsPassedThrough()
        {
            var path = ((RoadPath.Path)TrackMeteogramTemplateBuilder.buildInKilometers(Route, Start, 60)).Item1;
            var route = TrackMeteogramUIBuilder.buildFor(TemperatureUnit.Celsius, WindSpeedUnit.MeterPerSecond, SpeedUnit.Kilometer, path,
                FSharpFunc<IEnumerable<Tuple<Coordinate, DateTime>>, Result<WeatherRecord[], WorldWeatherOnlineAPI.Error>>.FromConverter(_ => Timeout));
            var point = PointMeteogramUIBuilder.buildFor(Route[0], TemperatureUnit.Celsius, WindSpeedUnit.MeterPerSecond,
                FSharpFunc<Coordinate, Result<WeatherRecord[], WorldWeatherOnlineAPI.Error>>.FromConverter(_ => Timeout), Start);
            Assert.True(((Result<List<WeatherEntryForUI>, WorldWeatherOnlineAPI.Error>.Failure)route).Item.IsTimeout);
            Assert.True(((Result<List<PointWeatherEntryForUI>, WorldWeatherOnlineAPI.Error>.Failure)point).Item.IsTimeout);
        }

        [Fact]
        public void TemperatureColoursRunFromColdToMildBetweenTheBands()
        {
            Color cold = Formatting.getTemperatureColor(-15), nine = Formatting.getTemperatureColor(9), mild = Formatting.getTemperatureColor(10);
            Assert.InRange(nine.r - mild.r, -0.03, 0.03);
            Assert.InRange(nine.b - mild.b, -0.03, 0.03);
            Assert.True(Formatting.getTemperatureColor(0).r > cold.r + 0.2);
        }
    }
}
