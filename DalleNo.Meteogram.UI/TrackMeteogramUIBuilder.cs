namespace DalleNo.Meteogram.UI
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.FSharp.Core;
    using DalleNo.ExternalAPIs;
    using DalleNo.SharedKernel;

    /// <summary>
    /// The route meteogram: the forecast at each point and time of a path, decorated for display
    /// like the single-place one.
    /// </summary>
    public static class TrackMeteogramUIBuilder
    {
        /// <summary>
        /// Asks the provider once for all (point, time) pairs of the path and gives one row per pair,
        /// converted into the given units, distances in speedUnit; the provider's error as it is.
        /// </summary>
        public static Result<List<WeatherEntryForUI>, WorldWeatherOnlineAPI.Error> buildFor(TemperatureUnit tempUnit, WindSpeedUnit windSpeedUnit, SpeedUnit speedUnit, IEnumerable<Tuple<Coordinate, DateTime, double>> path, FSharpFunc<IEnumerable<Tuple<Coordinate, DateTime>>, Result<WeatherRecord[], WorldWeatherOnlineAPI.Error>> provider)
        {
            Tuple<Coordinate, DateTime, double>[] points = path.ToArray();
            Result<WeatherRecord[], WorldWeatherOnlineAPI.Error> forecast = provider.Invoke(points.Select(p => Tuple.Create(p.Item1, p.Item2)).ToArray());
            if (forecast is Result<WeatherRecord[], WorldWeatherOnlineAPI.Error>.Failure failure)
            {
                return Result<List<WeatherEntryForUI>, WorldWeatherOnlineAPI.Error>.NewFailure(failure.Item);
            }
            WeatherRecord[] records = ((Result<WeatherRecord[], WorldWeatherOnlineAPI.Error>.Success)forecast).Item;
            return Result<List<WeatherEntryForUI>, WorldWeatherOnlineAPI.Error>.NewSuccess(TrackMeteogramBuilder.build(tempUnit, windSpeedUnit, speedUnit, points, records).Select(t =>
            {
                PointWeatherEntryForUI e = PointMeteogramUIBuilder.entryFor(new PointMeteogramBuilder.PointWeatherRecord(t.Date, t.Temperature, t.Pressure, t.WindSpeed, t.WindDirection, t.Condition, t.TimeOfTheDay, t.Details));
                return new WeatherEntryForUI(e.Date, e.Temperature, e.Expect, e.Background, e.PressureText, e.WeatherImage, e.WindImage, t);
            }).ToList());
        }
    }
}
