using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using DalleNo.ExternalAPIs;
using DalleNo.SharedKernel;
using Microsoft.FSharp.Collections;
using Xunit;

namespace DalleNo.Tests
{
    [Collection("WebApis")]
    public class ExternalApisTests
    {
        static readonly HttpClient Http = new HttpClient();
        static readonly Coordinate Krakow = new Coordinate(50.0647, 19.945), Madrid = new Coordinate(40.4168, -3.7038);

        // The app posts the form to the public endpoint; its client pool sends it to ApiBase.redirect of that URL.
        static async Task<string> PostForm(FSharpList<Tuple<string, string>> fields) =>
            await (await Http.PostAsync(ApiBase.redirect("https://api.worldweatheronline.com/premium/v1/weather.ashx"),
                new FormUrlEncodedContent(fields.Select(t => new KeyValuePair<string, string>(t.Item1, t.Item2))))).Content.ReadAsStringAsync();

        [Fact]
        public void PointForecastGivesHourlyRecordsDifferingByPlaceAndHour()
        {
            var provider = WorldWeatherOnlineAPI.createProviderForOnePlace(Language.EnglishUK, Http.GetStringAsync);
            var krakow = ((Result<WeatherRecord[], WorldWeatherOnlineAPI.Error>.Success)provider.Invoke(Krakow)).Item;
            var madrid = ((Result<WeatherRecord[], WorldWeatherOnlineAPI.Error>.Success)provider.Invoke(Madrid)).Item;

            Assert.Equal(96, krakow.Length);
            Assert.Equal(DateTime.Today.AddHours(13), krakow[13].Date);
            Assert.Contains(krakow, r => r.Temp.Item1 != krakow[0].Temp.Item1);
            Assert.NotEqual(krakow.Select(r => r.Temp.Item1), madrid.Select(r => r.Temp.Item1));
            Assert.All(krakow, r => Assert.False(string.IsNullOrEmpty(r.Details.WeatherDescription)));
        }

        [Fact]
        public void RouteForecastGivesOneRecordPerPointInTheChosenLanguage()
        {
            var start = DateTime.Today.AddHours(DateTime.Now.Hour + 1);
            var points = new[] { Tuple.Create(Krakow, start), Tuple.Create(Madrid, start.AddHours(30)), Tuple.Create(Krakow, start.AddHours(50)) };

            var polish = WorldWeatherOnlineAPI.createProviderForMultiple(Language.Polish, PostForm, Http.GetStringAsync).Invoke(points);
            var english = WorldWeatherOnlineAPI.createProviderForMultiple(Language.EnglishUK, PostForm, Http.GetStringAsync).Invoke(points);

            var records = ((Result<WeatherRecord[], WorldWeatherOnlineAPI.Error>.Success)polish).Item;
            var englishRecords = ((Result<WeatherRecord[], WorldWeatherOnlineAPI.Error>.Success)english).Item;
            Assert.Equal(points.Select(p => p.Item2), records.Select(r => r.Date));
            Assert.NotEqual(records[0].Temp.Item1 + records[0].Pressure.Item, records[1].Temp.Item1 + records[1].Pressure.Item);
            Assert.All(records.Zip(englishRecords), r => {
                Assert.Equal(r.Second.WeatherCode, r.First.WeatherCode);
                Assert.NotEqual(r.Second.Details.WeatherDescription, r.First.Details.WeatherDescription);
            });
        }

        [Fact]
        public void SpanishTextNamesTheConditionOfItsCode()
        {
            // Kraków's answer with patchy light rain with thunder (code 386) every hour.
            var provider = WorldWeatherOnlineAPI.createProviderForOnePlace(Language.Spanish,
                async url => System.Text.RegularExpressions.Regex.Replace(await Http.GetStringAsync(url), "\"weatherCode\":\"\\d+\"", "\"weatherCode\":\"386\""));
            var records = ((Result<WeatherRecord[], WorldWeatherOnlineAPI.Error>.Success)provider.Invoke(Krakow)).Item;
            Assert.All(records, r => Assert.Equal("Lluvia ligera en zona con truenos", r.Details.WeatherDescription));
        }

        [Fact]
        public void FailedDownloadIsTimeoutAndUnreadableAnswerIsInvalidResponse()
        {
            var points = new[] { Tuple.Create(Krakow, DateTime.Today.AddHours(12)) };
            Func<FSharpList<Tuple<string, string>>, Task<string>> noForm = _ => throw new InvalidOperationException();

            var unreachable = WorldWeatherOnlineAPI.getWeatherForecastForMultipleLocation(points, Language.EnglishUSA, noForm, _ => Http.GetStringAsync("http://127.0.0.1:1/"));
            var errorAnswer = WorldWeatherOnlineAPI.createProviderForOnePlace(Language.EnglishUSA, _ => Task.FromResult("{\"data\":{\"error\":[{\"msg\":\"No key\"}]}}")).Invoke(Krakow);

            Assert.True(((Result<WeatherRecord[], WorldWeatherOnlineAPI.Error>.Failure)unreachable).Item.IsTimeout);
            Assert.True(((Result<WeatherRecord[], WorldWeatherOnlineAPI.Error>.Failure)errorAnswer).Item.IsInvalidResponse);
        }

        [Fact]
        public void PlaceSearchSuggestsAndLocatesGazetteerPlaces()
        {
            Assert.Equal(new[] { "Kraków, Poland" }, GPlacesApi.placesFor("Krak", Http.GetStringAsync));
            Assert.Empty(GPlacesApi.placesFor("Atlantis", Http.GetStringAsync));

            var found = GPlacesApi.coordinatesFor("Kraków, Poland");
            Assert.Equal((50.0647, 19.945), (found.Latitude, found.Longitude));
            Assert.ThrowsAny<Exception>(() => GPlacesApi.coordinatesFor("Atlantis"));
        }
    }
}
