// Stand-in for three public web APIs the app calls (they are not reachable here): the World Weather Online premium
// weather API (/premium/v1/weather.ashx) and Google's place-autocomplete (/maps/api/place/autocomplete/json) and
// geocoding (/maps/api/geocode/json) APIs. Same paths and fields; the forecast is computed from latitude, longitude
// and time, the places come from gazetteer.csv in this folder. Start: dotnet run --project stubs/WebApis -- <port>
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace WebApis
{
    public static class Server
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5005;
            Start(port);
            Console.WriteLine("WebApis stand-in listening on http://127.0.0.1:" + port + "/");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Listens on 127.0.0.1:port and answers each request on the thread pool; Close() the listener to stop.</summary>
        public static HttpListener Start(int port)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Task.Run(() => {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = listener.GetContext(); } catch (Exception) { return; }
                    Task.Run(() => Answer(ctx));
                }
            });
            return listener;
        }

        static void Answer(HttpListenerContext ctx)
        {
            var req = ctx.Request;
            var fields = Fields(req.Url.Query.TrimStart('?'));
            if (req.HttpMethod == "POST" && req.HasEntityBody)
                foreach (var kv in Fields(new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd())) fields[kv.Key] = kv.Value;
            string path = req.Url.AbsolutePath.TrimEnd('/');
            object answer;
            int status = 200;
            try
            {
                if (path == "/premium/v1/weather.ashx") answer = Weather(fields);
                else if (path == "/maps/api/place/autocomplete/json") answer = Autocomplete(Get(fields, "input"));
                else if (path == "/maps/api/geocode/json") answer = Geocode(Get(fields, "address"));
                else { status = 404; answer = new { error = "unknown path " + path }; }
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
            {
                answer = new { data = new { error = new[] { new { msg = "Unable to find any matching weather location to the query submitted! " + e.Message } } } };
            }
            byte[] body = JsonSerializer.SerializeToUtf8Bytes(answer);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json; charset=utf-8";
            ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
        }

        static Dictionary<string, string> Fields(string s) =>
            s.Split('&', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=', 2))
             .GroupBy(p => Unescape(p[0])).ToDictionary(g => g.Key, g => Unescape(g.Last().Length > 1 ? g.Last()[1] : ""));

        static string Unescape(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));

        static string Get(Dictionary<string, string> f, string name) =>
            f.TryGetValue(name, out var v) ? v : throw new ArgumentException("missing parameter " + name);

        // ---- World Weather Online premium: q=lat,lon[;lat,lon...], num_of_days, tp (hours per step), date (yyyy-MM-dd)

        static object Weather(Dictionary<string, string> f)
        {
            Get(f, "key");
            var places = Get(f, "q").Split(';').Select(p => p.Split(',').Select(x => double.Parse(x.Trim(), Inv)).ToArray()).ToArray();
            int days = f.TryGetValue("num_of_days", out var n) ? int.Parse(n) : 1;
            int step = f.TryGetValue("tp", out var tp) ? int.Parse(tp) : 3;
            DateTime start = f.TryGetValue("date", out var d) && d != "today" ? DateTime.ParseExact(d, "yyyy-MM-dd", Inv) : DateTime.Today;
            var areas = places.Select(p => new {
                request = new[] { new { type = "LatLon", query = string.Format(Inv, "Lat {0:0.00} and Lon {1:0.00}", p[0], p[1]) } },
                weather = Enumerable.Range(0, days).Select(i => Day(p[0], p[1], start.AddDays(i), step)).ToArray()
            }).ToArray();
            return areas.Length == 1 ? new { data = (object)areas[0] } : new { data = (object)new { area = areas } };
        }

        static object Day(double lat, double lon, DateTime date, int step)
        {
            // Sun: declination and hour angle for the day; local solar noon from the offset of the place in its time zone.
            double decl = -23.44 * Math.PI / 180 * Math.Cos(2 * Math.PI * (date.DayOfYear + 10) / 365.0);
            double cosW = Math.Clamp(-Math.Tan(lat * Math.PI / 180) * Math.Tan(decl), -1, 1);
            double length = Math.Min(Math.Acos(cosW) * 180 / Math.PI / 7.5, 23.9);
            double noon = 12 + (Math.Round(lon / 15) * 15 - lon) / 15;
            return new {
                date = date.ToString("yyyy-MM-dd", Inv),
                astronomy = new[] { new { sunrise = Clock(date, noon - length / 2), sunset = Clock(date, noon + length / 2) } },
                hourly = Enumerable.Range(0, 24 / step).Select(i => Hour(lat, lon, date.AddHours(i * step), Math.Abs(i * step - noon) < length / 2)).ToArray()
            };
        }

        static string Clock(DateTime date, double hours) => date.AddHours(Math.Clamp(hours, 0, 23.98)).ToString("hh:mm tt", Inv);

        static double Wave(double lat, double lon, double hours, double period, double phase) =>
            Math.Sin(2 * Math.PI * hours / period + lat * 0.91 + lon * 0.37 + phase);

        static object Hour(double lat, double lon, DateTime t, bool day)
        {
            double h = (t - new DateTime(2000, 1, 1)).TotalHours;
            double summer = -Math.Cos(2 * Math.PI * (t.DayOfYear - 15) / 365.25) * (lat < 0 ? -1 : 1);
            double temp = 27 - 0.42 * Math.Abs(lat) + summer * (4 + 0.2 * Math.Abs(lat))
                          + 4.5 * Math.Sin(2 * Math.PI * (t.Hour - 9) / 24.0) + 3 * Wave(lat, lon, h, 53, 0);
            double cloud = Math.Clamp(50 + 60 * Wave(lat, lon, h, 31, 1) * Wave(lat, lon, h, 89, 2), 0, 100);
            double wind = 6 + 9 * (1 + Wave(lat, lon, h, 47, 3)) + cloud / 20;
            double dir = ((180 + 170 * Wave(lat, lon, h, 71, 4) + lon * 3) % 360 + 360) % 360;
            double pressure = 1013 + 14 * Wave(lat, lon, h, 97, 5) - (cloud - 50) / 8;
            double rain = Math.Clamp((cloud - 45) * 1.8, 0, 100);
            double precip = cloud > 70 ? Math.Round((cloud - 70) / 8 * (1.2 + Wave(lat, lon, h, 13, 6)), 1) : 0;
            double thunder = precip > 0 && temp > 18 ? Math.Clamp((temp - 18) * 6, 0, 100) : 0;
            double feels = temp <= 10 && wind > 4.8
                ? 13.12 + 0.6215 * temp - 11.37 * Math.Pow(wind, 0.16) + 0.3965 * temp * Math.Pow(wind, 0.16) : temp;
            int code = Code(temp, cloud, precip, thunder);
            return new {
                time = (t.Hour * 100).ToString(Inv),
                tempC = R(temp), FeelsLikeC = R(feels), pressure = R(pressure), windspeedKmph = R(wind),
                winddir16Point = Points16[(int)Math.Round(dir / 22.5) % 16], weatherCode = code.ToString(Inv),
                weatherDesc = new[] { new { value = code == 113 && !day ? "Clear" : Texts[code] } },
                chanceofrain = R(rain), chanceofthunder = R(thunder), cloudcover = R(cloud), precipMM = precip.ToString("0.0", Inv)
            };
        }

        static string R(double x) => Math.Round(x).ToString(Inv);

        static readonly string[] Points16 = { "N", "NNE", "NE", "ENE", "E", "ESE", "SE", "SSE", "S", "SSW", "SW", "WSW", "W", "WNW", "NW", "NNW" };

        static int Code(double temp, double cloud, double precip, double thunder)
        {
            if (precip > 0)
            {
                int level = precip < 1 ? 0 : precip < 3 ? 1 : 2;
                if (thunder > 50) return level == 0 ? 386 : 389;
                if (temp < 0) return new[] { 326, 332, 338 }[level];
                if (temp < 2) return level == 0 ? 317 : 320;
                return new[] { 296, 302, 308 }[level];
            }
            return cloud < 20 ? 113 : cloud < 50 ? 116 : cloud < 80 ? 119 : 122;
        }

        static readonly Dictionary<int, string> Texts = new Dictionary<int, string> {
            [113] = "Sunny", [116] = "Partly cloudy", [119] = "Cloudy", [122] = "Overcast", [296] = "Light rain",
            [302] = "Moderate rain", [308] = "Heavy rain", [317] = "Light sleet", [320] = "Moderate or heavy sleet",
            [326] = "Light snow", [332] = "Moderate snow", [338] = "Heavy snow",
            [386] = "Patchy light rain with thunder", [389] = "Moderate or heavy rain with thunder"
        };

        // ---- Google place autocomplete and geocoding over the gazetteer

        static readonly Lazy<(string Name, double Lat, double Lng)[]> Gazetteer = new Lazy<(string, double, double)[]>(() =>
            File.ReadAllLines(Path.Combine(Path.GetDirectoryName(typeof(Server).Assembly.Location), "gazetteer.csv"), Encoding.UTF8)
                .Where(l => l.Length > 0 && l[0] != '#').Select(l => l.Split(';'))
                .Select(p => (p[0], double.Parse(p[1], Inv), double.Parse(p[2], Inv))).ToArray());

        static object Autocomplete(string input)
        {
            var found = Gazetteer.Value.Where(p => p.Name.Contains(input.Trim(), StringComparison.OrdinalIgnoreCase)).Take(5)
                .Select(p => new { description = p.Name }).ToArray();
            return new { predictions = found, status = found.Length > 0 ? "OK" : "ZERO_RESULTS" };
        }

        static object Geocode(string address)
        {
            var found = Gazetteer.Value.Where(p => p.Name.Contains(address.Trim(), StringComparison.OrdinalIgnoreCase)).Take(1)
                .Select(p => new { formatted_address = p.Name, geometry = new { location = new { lat = p.Lat, lng = p.Lng } } }).ToArray();
            return new { results = found, status = found.Length > 0 ? "OK" : "ZERO_RESULTS" };
        }
    }
}
