using System;
using System.Linq;
using Microsoft.FSharp.Core;
using System.Diagnostics;
using DalleNo.SharedKernel;
namespace DalleNo.Meteogram
{
    static partial class PointsInterpolation
    {
        /// <summary>
        /// Returns the shared curried instance created in the DistanceFunctions static constructor.
        /// </summary>
        internal static FSharpFunc<Coordinate, FSharpFunc<Coordinate, double>> SurfaceDistanceOnEarthKm
        {
            get
            {
                return Distances.DistanceFunctions.SurfaceDistanceOnEarthKm;
            }
        }

        /// <summary>
        /// Great-circle (haversine) distance between two points on a sphere of the given radius,
        /// in the radius' unit.
        /// </summary>
        internal static double SphereSurfaceDistance(double radius, Coordinate loc1, Coordinate loc2)
        {
            double rad = Math.PI / 180.0;
            double dLat = (loc2.Latitude - loc1.Latitude) * rad;
            double dLon = (loc2.Longitude - loc1.Longitude) * rad;
            double h = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(loc1.Latitude * rad) * Math.Cos(loc2.Latitude * rad) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return 2.0 * radius * Math.Asin(Math.Min(1.0, Math.Sqrt(h)));
        }

        /// <summary>
        /// The point reached after walking the given distance along the polyline, each leg measured
        /// with distance and interpolated linearly; the last point once the distance passes the end.
        /// </summary>
        internal static Coordinate PointAt(FSharpFunc<Coordinate, FSharpFunc<Coordinate, double>> distance, Coordinate[] points, double walked)
        {
            for (int i = 1; i < points.Length; i++)
            {
                double leg = FSharpFunc<Coordinate, Coordinate>.InvokeFast(distance, points[i - 1], points[i]);
                if (walked <= leg)
                {
                    double f = leg > 0.0 ? walked / leg : 0.0;
                    return new Coordinate(points[i - 1].Latitude + f * (points[i].Latitude - points[i - 1].Latitude), points[i - 1].Longitude + f * (points[i].Longitude - points[i - 1].Longitude));
                }
                walked -= leg;
            }
            return points[points.Length - 1];
        }

        /// <summary>
        /// Length of the polyline: the sum of its legs measured with distance.
        /// </summary>
        internal static double Length(FSharpFunc<Coordinate, FSharpFunc<Coordinate, double>> distance, Coordinate[] points)
        {
            return Enumerable.Range(1, Math.Max(0, points.Length - 1)).Sum(i => FSharpFunc<Coordinate, Coordinate>.InvokeFast(distance, points[i - 1], points[i]));
        }

        internal partial class SurfaceDistanceOnEarthKmClosure : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<Coordinate, Coordinate, double>
        {
            internal SurfaceDistanceOnEarthKmClosure()
            {
            }
            /// <summary>
            /// Calls SphereSurfaceDistance with 6371.0, the earth's mean radius in kilometres.
            /// </summary>
            public override double Invoke(Coordinate loc1, Coordinate loc2)
            {
                return PointsInterpolation.SphereSurfaceDistance(6371.0, loc1, loc2);
            }
        }

        internal class SurfaceDistanceOnEarthMilesClosure : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<Coordinate, Coordinate, double>
        {
            internal SurfaceDistanceOnEarthMilesClosure()
            {
            }
            /// <summary>
            /// Calls SphereSurfaceDistance with 3959.0, the earth's mean radius in miles.
            /// </summary>
            public override double Invoke(Coordinate loc1, Coordinate loc2)
            {
                return PointsInterpolation.SphereSurfaceDistance(3959.0, loc1, loc2);
            }
        }
    }
}
namespace Distances
{
    internal static class DistanceFunctions
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly FSharpFunc<Coordinate, FSharpFunc<Coordinate, double>> SurfaceDistanceOnEarthKm;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly FSharpFunc<Coordinate, FSharpFunc<Coordinate, double>> SurfaceDistanceOnEarthMiles;
        /// <summary>
        /// Both fields are created once here and shared by every caller. Each one is a two-argument
        /// closure, so it can also be called with both coordinates at once.
        /// </summary>
        static DistanceFunctions()
        {
            SurfaceDistanceOnEarthKm = new DalleNo.Meteogram.PointsInterpolation.SurfaceDistanceOnEarthKmClosure();
            SurfaceDistanceOnEarthMiles = new DalleNo.Meteogram.PointsInterpolation.SurfaceDistanceOnEarthMilesClosure();
        }
    }
}
