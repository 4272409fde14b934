using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Core;
using DalleNo.SharedKernel;

namespace DalleNo.Meteogram
{
    /// <summary>
    /// Lays a drawn route over the hour template of HourTemplateBuilder.getHours: where a traveller
    /// leaving at start with the given speed is at each template hour.
    /// </summary>
    public static class TrackMeteogramTemplateBuilder
    {
        /// <summary>Speed in km/h; distances in kilometres.</summary>
        public static RoadPath buildInKilometers(IEnumerable<Coordinate> points, DateTime start, double speed)
        {
            return build(PointsInterpolation.SurfaceDistanceOnEarthKm, SpeedUnit.Kilometer, points, start, speed);
        }

        /// <summary>Speed in mph; distances in miles.</summary>
        public static RoadPath buildInMiles(IEnumerable<Coordinate> points, DateTime start, double speed)
        {
            return build(Distances.DistanceFunctions.SurfaceDistanceOnEarthMiles, SpeedUnit.Mile, points, start, speed);
        }

        /// <summary>
        /// One (point, hour, distance from the start) per template hour while the route lasts, the
        /// last one being the route's end at the first hour by which it is reached. TooShort when the
        /// end is reached by the first template hour, TooLong when it is not reached by the last.
        /// </summary>
        internal static RoadPath build(FSharpFunc<Coordinate, FSharpFunc<Coordinate, double>> distance, SpeedUnit unit, IEnumerable<Coordinate> points, DateTime start, double speed)
        {
            Coordinate[] route = points.ToArray();
            double length = PointsInterpolation.Length(distance, route);
            Tuple<DateTime, double>[] walked = HourTemplateBuilder.getHours(start).Select(hour => Tuple.Create(hour, speed * (hour - start).TotalHours)).ToArray();
            int arrival = Array.FindIndex(walked, w => w.Item2 >= length);
            if (arrival == 0)
            {
                return RoadPath.TooShort;
            }
            if (arrival < 0)
            {
                return RoadPath.TooLong;
            }
            return RoadPath.NewPath(walked.Take(arrival + 1).Select(w => Tuple.Create(PointsInterpolation.PointAt(distance, route, w.Item2), w.Item1, Math.Min(w.Item2, length))).ToArray(), unit);
        }
    }
}
