/*
 * Map control contract for centring on a coordinate, optionally with a zoom, and clearing pins.
 */
using System;
using Microsoft.FSharp.Core;
using DalleNo.SharedKernel;

namespace DalleNo.ViewModel
{
    [AllowNullLiteral]
    public interface IMapController
    {
        void ShowLocation(Coordinate location);
        /// <summary>
        /// The Tuple's double is passed along with the coordinate as the zoom.
        /// </summary>
        void ShowLocation(Tuple<Coordinate, double> locationAndZoom);
        void ClearPins();
    }
}
