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

        internal partial class SurfaceDistanceClosure : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<Coordinate, Coordinate, double>
        {
            internal SurfaceDistanceClosure()
            {
            }
        }

        internal class SphereSurfaceDistanceClosure : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<Coordinate, Coordinate, double>
        {
            internal SphereSurfaceDistanceClosure()
            {
            }
            /// <summary>
            /// Calls SphereSurfaceDistance with 3959.0 as its first argument.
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
        internal static readonly FSharpFunc<Coordinate, FSharpFunc<Coordinate, double>> SphereSurfaceDistance;
        /// <summary>
        /// Both fields are created once here and shared by every caller. Each one is a two-argument
        /// closure, so it can also be called with both coordinates at once.
        /// </summary>
        static DistanceFunctions()
        {
            SurfaceDistanceOnEarthKm = new DalleNo.Meteogram.PointsInterpolation.SurfaceDistanceClosure();
            SphereSurfaceDistance = new DalleNo.Meteogram.PointsInterpolation.SphereSurfaceDistanceClosure();
        }
    }
}
