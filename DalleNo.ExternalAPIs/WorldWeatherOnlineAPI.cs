namespace DalleNo.ExternalAPIs
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Threading.Tasks;
    using FSharp.Data;
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Control;
    using Microsoft.FSharp.Core;
    using DalleNo.SharedKernel;
    using Forecast.Text;

    /// <summary>
    /// Client of the World Weather Online premium API: hourly forecasts for one place (GET of a URL built here) or for
    /// the (place, time) points of a route (form POST to the fixed endpoint, or the URL when all points are one place).
    /// A download that fails or takes too long gives Error.Timeout, an answer that cannot be read Error.InvalidResponse.
    /// </summary>
    public static class WorldWeatherOnlineAPI
    {
        public sealed class Error : IEquatable<Error>, IStructuralEquatable
        {
            readonly int _tag;
            static readonly Error _unique_Timeout = new Error(0);
            static readonly Error _unique_InvalidResponse = new Error(1);
            Error(int tag) { _tag = tag; }
            public static Error Timeout { get { return _unique_Timeout; } }
            public static Error InvalidResponse { get { return _unique_InvalidResponse; } }
            public int Tag { get { return _tag; } }
            public bool IsTimeout { get { return _tag == 0; } }
            public bool IsInvalidResponse { get { return _tag == 1; } }
            public override string ToString() { return _tag == 0 ? "Timeout" : "InvalidResponse"; }
            public bool Equals(Error obj) { return (object)obj != null && obj._tag == _tag; }
            public override bool Equals(object obj) { return Equals(obj as Error); }
            public bool Equals(object obj, IEqualityComparer comp) { return Equals(obj as Error); }
            public override int GetHashCode() { return _tag; }
            public int GetHashCode(IEqualityComparer comp) { return _tag; }
        }

        const string Endpoint = "https://api.worldweatheronline.com/premium/v1/weather.ashx";
        const string ApiKey = "YOUR_WWO_API_KEY";
        const int DownloadTimeoutMs = 30000;
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>Weather codes in the order of the lists in Forecast.Text.ConditionTexts (113 is the last two: clear, sunny).</summary>
        static readonly int[] ConditionCodes = { 395, 392, 389, 386, 377, 374, 371, 368, 365, 362, 359, 356, 353, 350, 338, 335, 332, 329, 326, 323, 320, 317, 314, 311, 308, 305, 302, 299, 296, 293, 284, 281, 266, 263, 260, 248, 230, 227, 200, 185, 182, 179, 176, 143, 122, 119, 116 };

        /// <summary>One record per (place, time) pair, in their order: the place's hourly forecast nearest to the time.</summary>
        public static Result<WeatherRecord[], Error> getWeatherForecastForMultipleLocation(IEnumerable<Tuple<Coordinate, DateTime>> points, Language lang, Func<FSharpList<Tuple<string, string>>, Task<string>> postForm, Func<string, Task<string>> getUrl)
        {
            Tuple<Coordinate, DateTime>[] pts = points.ToArray();
            string[] places = pts.Select(p => place(p.Item1)).Distinct().ToArray();
            int days = Math.Max(1, pts.Select(p => (p.Item2.Date - DateTime.Today).Days + 1).DefaultIfEmpty(1).Max());
            FSharpList<Tuple<string, string>> form = ListModule.OfArray(new[] { Tuple.Create("key", ApiKey), Tuple.Create("q", string.Join(";", places)), Tuple.Create("format", "json"), Tuple.Create("num_of_days", days.ToString(Inv)), Tuple.Create("tp", "1") });
            FSharpChoice<string, Exception> answer = places.Length == 1 ? download(() => getUrl(url(places[0], days))) : download(() => postForm(form));
            if (answer is FSharpChoice<string, Exception>.Choice2Of2) return Result<WeatherRecord[], Error>.NewFailure(Error.Timeout);
            try
            {
                WeatherRecord[][] byPlace = areas(((FSharpChoice<string, Exception>.Choice1Of2)answer).Item).Select(a => records(a, lang)).ToArray();
                return Result<WeatherRecord[], Error>.NewSuccess(pts.Select(p => byPlace[Array.IndexOf(places, place(p.Item1))].First(r => Math.Abs((r.Date - p.Item2).TotalMinutes) <= 30)).ToArray());
            }
            catch (Exception) { return Result<WeatherRecord[], Error>.NewFailure(Error.InvalidResponse); }
        }

        public static FSharpFunc<IEnumerable<Tuple<Coordinate, DateTime>>, Result<WeatherRecord[], Error>> createProviderForMultiple(Language lang, Func<FSharpList<Tuple<string, string>>, Task<string>> postForm, Func<string, Task<string>> getUrl)
        {
            return new MultipleProvider(lang, postForm, getUrl);
        }

        /// <summary>Provider of the hourly forecast for one place from today on (four days, enough for the point meteogram).</summary>
        public static FSharpFunc<Coordinate, Result<WeatherRecord[], Error>> createProviderForOnePlace(Language lang, Func<string, Task<string>> getUrl)
        {
            return new OnePlaceProvider(lang, getUrl);
        }

        internal sealed class MultipleProvider : FSharpFunc<IEnumerable<Tuple<Coordinate, DateTime>>, Result<WeatherRecord[], Error>>
        {
            public Language lang;
            public Func<FSharpList<Tuple<string, string>>, Task<string>> postForm;
            public Func<string, Task<string>> getUrl;
            internal MultipleProvider(Language lang, Func<FSharpList<Tuple<string, string>>, Task<string>> postForm, Func<string, Task<string>> getUrl) { this.lang = lang; this.postForm = postForm; this.getUrl = getUrl; }
            public override Result<WeatherRecord[], Error> Invoke(IEnumerable<Tuple<Coordinate, DateTime>> points) { return getWeatherForecastForMultipleLocation(points, lang, postForm, getUrl); }
        }

        internal sealed class OnePlaceProvider : FSharpFunc<Coordinate, Result<WeatherRecord[], Error>>
        {
            public Language lang;
            public Func<string, Task<string>> getUrl;
            internal OnePlaceProvider(Language lang, Func<string, Task<string>> getUrl) { this.lang = lang; this.getUrl = getUrl; }

            public override Result<WeatherRecord[], Error> Invoke(Coordinate position)
            {
                FSharpChoice<string, Exception> answer = download(() => getUrl(url(place(position), 4)));
                if (answer is FSharpChoice<string, Exception>.Choice2Of2) return Result<WeatherRecord[], Error>.NewFailure(Error.Timeout);
                try { return Result<WeatherRecord[], Error>.NewSuccess(records(areas(((FSharpChoice<string, Exception>.Choice1Of2)answer).Item)[0], lang)); }
                catch (Exception) { return Result<WeatherRecord[], Error>.NewFailure(Error.InvalidResponse); }
            }
        }

        static string place(Coordinate c) { return string.Format(Inv, "{0:0.######},{1:0.######}", c.Latitude, c.Longitude); }

        static string url(string place, int days)
        {
            return ApiBase.redirect(string.Format(Inv, "{0}?key={1}&q={2}&format=json&num_of_days={3}&tp=1", Endpoint, ApiKey, place, days));
        }

        /// <summary>Runs the started download with a time limit; a failure or the limit gives Choice2Of2.</summary>
        static FSharpChoice<string, Exception> download(Func<Task<string>> start)
        {
            try { return FSharpAsync.RunSynchronously(GPlacesApi.downloadPageByRequestWrapper(start()), FSharpOption<int>.Some(DownloadTimeoutMs), null); }
            catch (Exception e) { return FSharpChoice<string, Exception>.NewChoice2Of2(e); }
        }

        /// <summary>The answer's data of each requested place: "data" itself for one place, "data.area" for several.</summary>
        static JsonValue[] areas(string json)
        {
            JsonValue data = JsonValue.Parse(json).GetProperty("data");
            FSharpOption<JsonValue> area = data.TryGetProperty("area");
            return area != null ? area.Value.AsArray() : new[] { data };
        }

        static WeatherRecord[] records(JsonValue area, Language lang)
        {
            return area.GetProperty("weather").AsArray().SelectMany(day => {
                DateTime date = DateTime.ParseExact(day.GetProperty("date").AsString(), "yyyy-MM-dd", Inv);
                JsonValue astronomy = day.GetProperty("astronomy").AsArray()[0];
                DayInformation dayInfo = new DayInformation(date + clock(astronomy, "sunrise"), date + clock(astronomy, "sunset"));
                return day.GetProperty("hourly").AsArray().Select(h => record(h, date, dayInfo, lang));
            }).ToArray();
        }

        static WeatherRecord record(JsonValue h, DateTime date, DayInformation dayInfo, Language lang)
        {
            int hhmm = (int)num(h, "time");
            DateTime time = date + new TimeSpan(hhmm / 100, hhmm % 100, 0);
            int code = (int)num(h, "weatherCode");
            string description = h.GetProperty("weatherDesc").AsArray()[0].GetProperty("value").AsString();
            int index = code == 113 ? (dayInfo.TimeOfDayAt(time).IsDay ? 48 : 47) : Array.IndexOf(ConditionCodes, code);
            if (!lang.IsEnglishUK && !lang.IsEnglishUSA && index >= 0)
                description = (lang.IsPolish ? ConditionTexts.PolishConditions : lang.IsDeutsch ? ConditionTexts.GermanConditions : ConditionTexts.SpanishConditions)[index];
            WeatherRecordDetails details = new WeatherRecordDetails(Temperature.NewTemperature(num(h, "FeelsLikeC"), TemperatureUnit.Celsius), description, (int)num(h, "chanceofrain"), num(h, "precipMM"), (int)num(h, "cloudcover"), (int)num(h, "chanceofthunder"));
            return new WeatherRecord(time, Temperature.NewTemperature(num(h, "tempC"), TemperatureUnit.Celsius), Pressure.NewPressure(num(h, "pressure")), WindSpeed.NewWindSpeed(num(h, "windspeedKmph") / 3.6, WindSpeedUnit.MeterPerSecond), h.GetProperty("winddir16Point").AsString(), code, dayInfo, details);
        }

        static double num(JsonValue v, string name) { return v.GetProperty(name).AsFloat(); }

        static TimeSpan clock(JsonValue v, string name) { return DateTime.ParseExact(v.GetProperty(name).AsString(), "hh:mm tt", Inv).TimeOfDay; }
    }
}
