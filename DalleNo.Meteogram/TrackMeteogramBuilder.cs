using System;
using System.Collections.Generic;
using System.Linq;
using DalleNo.SharedKernel;

namespace DalleNo.Meteogram
{
    public static class TrackMeteogramBuilder
    {
        /// <summary>
        /// One row of a route forecast: a PointWeatherRecord at the time a route point is reached,
        /// plus the distance travelled to it.
        /// </summary>
        public sealed class TrackWeatherRecord
        {
            internal readonly DateTime date;
            internal readonly Temperature temperature;
            internal readonly Pressure pressure;
            internal readonly WindSpeed windSpeed;
            internal readonly string windDirection;
            internal readonly Distance distance;
            internal readonly string condition;
            internal readonly TimeOfDay timeOfTheDay;
            internal readonly WeatherRecordDetails details;
            public TrackWeatherRecord(DateTime date, Temperature temperature, Pressure pressure, WindSpeed windSpeed, string windDirection, Distance distance, string condition, TimeOfDay timeOfTheDay, WeatherRecordDetails details)
            {
                this.date = date;
                this.temperature = temperature;
                this.pressure = pressure;
                this.windSpeed = windSpeed;
                this.windDirection = windDirection;
                this.distance = distance;
                this.condition = condition;
                this.timeOfTheDay = timeOfTheDay;
                this.details = details;
            }
            public DateTime Date => date;
            public Temperature Temperature => temperature;
            public Pressure Pressure => pressure;
            public WindSpeed WindSpeed => windSpeed;
            public string WindDirection => windDirection;
            public Distance Distance => distance;
            public string Condition => condition;
            public TimeOfDay TimeOfTheDay => timeOfTheDay;
            public WeatherRecordDetails Details => details;
        }

        /// <summary>
        /// Pairs each (point, time reached, distance) of a path with the forecast given for it, in
        /// the same order, converted into the given units; the distance is taken to be in speedUnit.
        /// </summary>
        public static TrackWeatherRecord[] build(TemperatureUnit tempUnit, WindSpeedUnit windSpeedUnit, SpeedUnit speedUnit, IEnumerable<Tuple<Coordinate, DateTime, double>> path, IEnumerable<WeatherRecord> forecasts)
        {
            return path.Zip(forecasts, (point, forecast) =>
            {
                PointMeteogramBuilder.PointWeatherRecord x = PointMeteogramBuilder.ToWeatherRecord(tempUnit, windSpeedUnit, PointMeteogramBuilder.ToMeteoData(point.Item2, forecast));
                return new TrackWeatherRecord(x.Date, x.Temperature, x.Pressure, x.WindSpeed, x.WindDirection, Distance.NewDistance(point.Item3, speedUnit), x.Condition, x.TimeOfTheDay, x.Details);
            }).ToArray();
        }
    }
}
