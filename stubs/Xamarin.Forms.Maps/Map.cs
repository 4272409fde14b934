// Stand-in for Xamarin.Forms.Maps: the Map view (drawn by the platform renderer) and its geographic value types.
using System;

namespace Xamarin.Forms.Maps
{
    public class Map : View
    {
        public static readonly BindableProperty HasScrollEnabledProperty = BindableProperty.Create(nameof(HasScrollEnabled), typeof(bool), typeof(Map), true);
        public static readonly BindableProperty HasZoomEnabledProperty = BindableProperty.Create(nameof(HasZoomEnabled), typeof(bool), typeof(Map), true);
        public static readonly BindableProperty IsShowingUserProperty = BindableProperty.Create(nameof(IsShowingUser), typeof(bool), typeof(Map), false);

        public Map(MapSpan region) { LastMoveToRegion = region; }

        public bool HasScrollEnabled { get => (bool)GetValue(HasScrollEnabledProperty); set => SetValue(HasScrollEnabledProperty, value); }
        public bool HasZoomEnabled { get => (bool)GetValue(HasZoomEnabledProperty); set => SetValue(HasZoomEnabledProperty, value); }
        public bool IsShowingUser { get => (bool)GetValue(IsShowingUserProperty); set => SetValue(IsShowingUserProperty, value); }

        /// <summary>The region last asked for: the start region, then each MoveToRegion.</summary>
        public MapSpan LastMoveToRegion { get; private set; }

        /// <summary>Asks the renderer to show the span: it listens for the "MapMoveToRegion" message.</summary>
        public void MoveToRegion(MapSpan mapSpan)
        {
            LastMoveToRegion = mapSpan;
            MessagingCenter.Send<Map, MapSpan>(this, "MapMoveToRegion", mapSpan);
        }
    }

    public readonly struct Position
    {
        public Position(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; }
        public double Longitude { get; }
    }

    public readonly struct Distance
    {
        Distance(double meters) { Meters = meters; }
        public double Meters { get; }
        public static Distance FromMeters(double meters) => new Distance(meters);
    }

    /// <summary>A rectangle of the map: a centre and its extent in degrees of latitude and longitude.</summary>
    public sealed class MapSpan : IEquatable<MapSpan>
    {
        // Length of one degree of latitude (a meridian is 40 007 863 m around).
        const double MetersPerDegree = 40007863.0 / 360.0;

        public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center; LatitudeDegrees = latitudeDegrees; LongitudeDegrees = longitudeDegrees;
        }

        public Position Center { get; }
        public double LatitudeDegrees { get; }
        public double LongitudeDegrees { get; }

        static double Cos(double latitude) => Math.Cos(latitude * Math.PI / 180);

        /// <summary>Half the smaller side of the span, in metres (a degree of longitude shrinks with cos(latitude)).</summary>
        public Distance Radius => Distance.FromMeters(Math.Min(LatitudeDegrees * MetersPerDegree, LongitudeDegrees * MetersPerDegree * Cos(Center.Latitude)) / 2);

        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            var latitudeDegrees = 2 * radius.Meters / MetersPerDegree;
            return new MapSpan(center, latitudeDegrees, latitudeDegrees / Cos(center.Latitude));
        }

        /// <summary>The part of the span between the south and north latitudes.</summary>
        public MapSpan ClampLatitude(double north, double south)
        {
            var top = Math.Min(Center.Latitude + LatitudeDegrees / 2, north);
            var bottom = Math.Max(Center.Latitude - LatitudeDegrees / 2, south);
            return new MapSpan(new Position((top + bottom) / 2, Center.Longitude), top - bottom, LongitudeDegrees);
        }

        public bool Equals(MapSpan other) => other is not null && Center.Equals(other.Center) && LatitudeDegrees == other.LatitudeDegrees && LongitudeDegrees == other.LongitudeDegrees;
        public override bool Equals(object obj) => Equals(obj as MapSpan);
        public override int GetHashCode() => HashCode.Combine(Center, LatitudeDegrees, LongitudeDegrees);
        public static bool operator ==(MapSpan a, MapSpan b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(MapSpan a, MapSpan b) => !(a == b);
    }

    public enum PinType { Generic, Place }

    public class Pin
    {
        public PinType Type { get; set; }
        public Position Position { get; set; }
        public string Label { get; set; }
        public string Address { get; set; }
    }
}
