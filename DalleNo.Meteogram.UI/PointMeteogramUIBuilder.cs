namespace DalleNo.Meteogram.UI
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Microsoft.FSharp.Core;
    using DalleNo.ExternalAPIs;
    using DalleNo.SharedKernel;

    /// <summary>
    /// The single-place meteogram: the forecast at the hours of
    /// HourTemplateBuilder.getHoursForPointMeteogram, decorated for display with Formatting.
    /// </summary>
    public static class PointMeteogramUIBuilder
    {
        static readonly Color DayBackground = Color.FromRgba(255, 255, 255, 255);
        static readonly Color NightBackground = Color.FromRgba(226, 234, 240, 255);

        /// <summary>
        /// Icons, colours and texts of one record. Colour bands and the expect icon go by whole
        /// degrees Celsius, the text by whole degrees of the record's unit; day or night picks the
        /// weather icon and the background.
        /// </summary>
        internal static PointWeatherEntryForUI entryFor(PointMeteogramBuilder.PointWeatherRecord x)
        {
            int code = int.Parse(x.Condition);
            int celsius = (int)Math.Round(x.Temperature.GetValueIn(TemperatureUnit.Celsius));
            int pressure = (int)Math.Round(x.Pressure.Item);
            bool day = x.TimeOfTheDay.IsDay;
            return new PointWeatherEntryForUI(
                new DateEntry(Formatting.getShortDayName(x.Date), Formatting.formattedForHour(x.Date), x.Date),
                new TemperatureEntryForUI(((int)Math.Round(x.Temperature.Item1)).ToString(), Formatting.getTemperatureColor(celsius), Formatting.getTemperatureColorRef(celsius)),
                Formatting.getExpectIcon(code, celsius, pressure),
                day ? DayBackground : NightBackground,
                pressure.ToString(),
                day ? Formatting.getWeatherIcon(code) : Formatting.getWeatherNightIcon(code),
                Formatting.getWind(x.WindDirection),
                x);
        }

        /// <summary>
        /// The place's forecast from the provider, kept at the meteogram hours from now on and
        /// converted into the given units; the provider's error as it is.
        /// </summary>
        public static Result<List<PointWeatherEntryForUI>, WorldWeatherOnlineAPI.Error> buildFor(Coordinate position, TemperatureUnit tempUnit, WindSpeedUnit windSpeedUnit, FSharpFunc<Coordinate, Result<WeatherRecord[], WorldWeatherOnlineAPI.Error>> provider, DateTime now)
        {
            Result<WeatherRecord[], WorldWeatherOnlineAPI.Error> forecast = provider.Invoke(position);
            if (forecast is Result<WeatherRecord[], WorldWeatherOnlineAPI.Error>.Failure failure)
            {
                return Result<List<PointWeatherEntryForUI>, WorldWeatherOnlineAPI.Error>.NewFailure(failure.Item);
            }
            WeatherRecord[] records = ((Result<WeatherRecord[], WorldWeatherOnlineAPI.Error>.Success)forecast).Item;
            PointMeteogramBuilder.PointWeatherRecord[] converted = PointMeteogramBuilder.BuildWeatherRecords(tempUnit, windSpeedUnit, now, records.Select(r => PointMeteogramBuilder.ToMeteoData(r.Date, r)).ToArray());
            return Result<List<PointWeatherEntryForUI>, WorldWeatherOnlineAPI.Error>.NewSuccess(converted.Select(entryFor).ToList());
        }

        /// <summary>
        /// buildFor over the weather API's one-place provider, as a function of place and time (the widget's refresh).
        /// </summary>
        public static Func<Coordinate, DateTime, Result<List<PointWeatherEntryForUI>, WorldWeatherOnlineAPI.Error>> dataProviderForPoint(Language language, Func<string, Task<string>> download, TemperatureUnit tempUnit, WindSpeedUnit windSpeedUnit)
        {
            FSharpFunc<Coordinate, Result<WeatherRecord[], WorldWeatherOnlineAPI.Error>> provider = WorldWeatherOnlineAPI.createProviderForOnePlace(language, download);
            return (position, now) => buildFor(position, tempUnit, windSpeedUnit, provider, now);
        }
    }
}
