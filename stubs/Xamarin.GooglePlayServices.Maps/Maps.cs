// Stand-in for Google Maps for Android (Android.Gms.Maps, Android.Gms.Maps.Model), as the map renderers use it: a map view
// whose map keeps its camera, padding and markers, turns screen points into places by the Web Mercator projection of its
// camera (tiles of 256 density-independent pixels), and raises map and marker clicks when the user (the host) taps.
// Like the SDK, GetMapAsync answers later, on the asking thread's SynchronizationContext (at once where there is none).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.Gms.Maps.Model;
using Android.Views;

namespace Android.Gms.Maps.Model
{
    public sealed class LatLng : Java.Lang.Object
    {
        public LatLng(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; }
        public double Longitude { get; }
        public override string ToString() => $"lat/lng: ({Latitude},{Longitude})";
    }

    public sealed class LatLngBounds : Java.Lang.Object
    {
        public LatLngBounds(LatLng southwest, LatLng northeast) { Southwest = southwest; Northeast = northeast; }
        public LatLng Southwest { get; }
        public LatLng Northeast { get; }
    }

    public sealed class CameraPosition : Java.Lang.Object
    {
        public CameraPosition(LatLng target, float zoom) { Target = target; Zoom = zoom; }
        public LatLng Target { get; }
        public float Zoom { get; }
    }

    public sealed class BitmapDescriptor : Java.Lang.Object
    {
        internal BitmapDescriptor(int resourceId) { ResourceId = resourceId; }
        public int ResourceId { get; }
    }

    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor FromResource(int resourceId) => new BitmapDescriptor(resourceId);
    }

    public sealed class MarkerOptions : Java.Lang.Object
    {
        public LatLng Position { get; private set; }
        public string Title { get; private set; }
        public string Snippet { get; private set; }
        public BitmapDescriptor Icon { get; private set; }
        public MarkerOptions SetPosition(LatLng latlng) { Position = latlng; return this; }
        public MarkerOptions SetTitle(string title) { Title = title; return this; }
        public MarkerOptions SetSnippet(string snippet) { Snippet = snippet; return this; }
        public MarkerOptions SetIcon(BitmapDescriptor icon) { Icon = icon; return this; }
    }

    public sealed class Marker : Java.Lang.Object
    {
        readonly List<Marker> shownOn;
        internal Marker(MarkerOptions options, List<Marker> shownOn) { Options = options; this.shownOn = shownOn; }
        internal MarkerOptions Options { get; }
        public LatLng Position => Options.Position;
        public string Title => Options.Title;
        public string Snippet => Options.Snippet;
        public void Remove() { lock (shownOn) shownOn.Remove(this); }
    }
}

namespace Android.Gms.Maps
{
    public interface IOnMapReadyCallback
    {
        void OnMapReady(GoogleMap googleMap);
    }

    public sealed class CameraUpdate : Java.Lang.Object
    {
        internal CameraUpdate(Func<GoogleMap, CameraPosition> apply) { Apply = apply; }
        internal Func<GoogleMap, CameraPosition> Apply { get; }
    }

    public static class CameraUpdateFactory
    {
        /// <summary>The camera that shows the bounds as large as fits the map's view, less the padding on each side.</summary>
        public static CameraUpdate NewLatLngBounds(LatLngBounds bounds, int padding) => new CameraUpdate(map =>
        {
            double x0 = Mercator.X(bounds.Southwest.Longitude), x1 = Mercator.X(bounds.Northeast.Longitude);
            double y0 = Mercator.Y(bounds.Northeast.Latitude), y1 = Mercator.Y(bounds.Southwest.Latitude);
            var width = x1 >= x0 ? x1 - x0 : x1 + 1 - x0;
            var (w, h) = map.Viewport;
            var zoom = Math.Log2(Math.Min((w - 2 * padding) / (map.Tile * width), (h - 2 * padding) / (map.Tile * (y1 - y0))));
            var target = new LatLng(Mercator.Latitude((y0 + y1) / 2), Mercator.Longitude(x0 + width / 2));
            return new CameraPosition(target, (float)Math.Clamp(double.IsNaN(zoom) ? 21 : zoom, 0, 21));
        });
    }

    /// <summary>Web Mercator: longitude and latitude to the world's x and y in 0..1 (north at 0), and back.</summary>
    static class Mercator
    {
        public static double X(double longitude) => (longitude + 180) / 360;
        public static double Y(double latitude)
        {
            var phi = Math.Clamp(latitude, -85.05112878, 85.05112878) * Math.PI / 180;
            return (1 - Math.Log(Math.Tan(phi) + 1 / Math.Cos(phi)) / Math.PI) / 2;
        }
        public static double Longitude(double x) => (x - Math.Floor(x)) * 360 - 180;
        public static double Latitude(double y) => Math.Atan(Math.Sinh(Math.PI * (1 - 2 * y))) * 180 / Math.PI;
    }

    /// <summary>The map's screen at one camera: the camera's target is at the middle of the view less its padding.</summary>
    public sealed class Projection : Java.Lang.Object
    {
        readonly double worldPixels, originX, originY;
        internal Projection(GoogleMap map)
        {
            var camera = map.CameraPosition;
            worldPixels = map.Tile * Math.Pow(2, camera.Zoom);
            var (w, h) = map.Viewport;
            originX = Mercator.X(camera.Target.Longitude) * worldPixels - (map.Padding[0] + w / 2);
            originY = Mercator.Y(camera.Target.Latitude) * worldPixels - (map.Padding[1] + h / 2);
        }
        public LatLng FromScreenLocation(Android.Graphics.Point point) =>
            new LatLng(Mercator.Latitude((originY + point.Y) / worldPixels), Mercator.Longitude((originX + point.X) / worldPixels));
        public Android.Graphics.Point ToScreenLocation(LatLng location) =>
            new Android.Graphics.Point((int)Math.Round(Mercator.X(location.Longitude) * worldPixels - originX), (int)Math.Round(Mercator.Y(location.Latitude) * worldPixels - originY));
    }

    /// <summary>Which gestures and controls the map offers the user.</summary>
    public sealed class UiSettings : Java.Lang.Object
    {
        public bool ScrollGesturesEnabled { get; set; } = true;
        public bool ZoomGesturesEnabled { get; set; } = true;
        public bool ZoomControlsEnabled { get; set; }
    }

    public sealed class GoogleMap : Java.Lang.Object
    {
        public sealed class MapClickEventArgs : EventArgs
        {
            public MapClickEventArgs(LatLng point) { Point = point; }
            public LatLng Point { get; }
        }

        public sealed class MarkerClickEventArgs : EventArgs
        {
            public MarkerClickEventArgs(bool handled, Marker marker) { Handled = handled; Marker = marker; }
            public bool Handled { get; set; }
            public Marker Marker { get; }
        }

        readonly MapView view;
        readonly List<Marker> markers = new List<Marker>();
        internal GoogleMap(MapView view) { this.view = view; }

        public CameraPosition CameraPosition { get; private set; } = new CameraPosition(new LatLng(0, 0), 2);
        public Projection Projection => new Projection(this);
        public UiSettings UiSettings { get; } = new UiSettings();
        public IReadOnlyList<Marker> Markers { get { lock (markers) return markers.ToList(); } }
        /// <summary>Left, top, right and bottom padding in pixels.</summary>
        public int[] Padding { get; private set; } = new int[4];
        public event EventHandler<MapClickEventArgs> MapClick;
        public event EventHandler<MarkerClickEventArgs> MarkerClick;
        /// <summary>Raised when the camera has stopped moving.</summary>
        public event EventHandler CameraIdle;

        /// <summary>Pixels of one tile at zoom 0.</summary>
        internal double Tile => 256 * view.Resources.DisplayMetrics.Density;

        /// <summary>The part of the view inside the padding, in pixels; an unlaid view has the size of the screen.</summary>
        internal (double width, double height) Viewport
        {
            get
            {
                var metrics = view.Resources.DisplayMetrics;
                int w = view.Width > 0 ? view.Width : metrics.WidthPixels, h = view.Height > 0 ? view.Height : metrics.HeightPixels;
                return (w - Padding[0] - Padding[2], h - Padding[1] - Padding[3]);
            }
        }

        public Marker AddMarker(MarkerOptions options)
        {
            var marker = new Marker(options, markers);
            lock (markers) markers.Add(marker);
            return marker;
        }
        public void MoveCamera(CameraUpdate update)
        {
            CameraPosition = update.Apply(this);
            CameraIdle?.Invoke(this, EventArgs.Empty);
        }
        public void AnimateCamera(CameraUpdate update) => MoveCamera(update);
        public void SetPadding(int left, int top, int right, int bottom) => Padding = new[] { left, top, right, bottom };

        /// <summary>A marker's icon, in density-independent pixels: about this wide and high, standing on its position.</summary>
        const double MarkerIcon = 48;

        // The user's tap on the map (the host calls this): on a shown marker's icon it clicks the topmost such marker, as
        // Google Maps does, and the map is not clicked; elsewhere it clicks the map.
        public void PerformMapClick(LatLng point)
        {
            var projection = Projection;
            var tap = projection.ToScreenLocation(point);
            var icon = MarkerIcon * view.Resources.DisplayMetrics.Density;
            var marker = Markers.LastOrDefault(m =>
            {
                var at = projection.ToScreenLocation(m.Position);
                return Math.Abs(tap.X - at.X) <= icon / 2 && at.Y - tap.Y >= 0 && at.Y - tap.Y <= icon;
            });
            if (marker != null) MarkerClick?.Invoke(this, new MarkerClickEventArgs(true, marker));
            else MapClick?.Invoke(this, new MapClickEventArgs(point));
        }
    }

    public class MapView : ViewGroup
    {
        GoogleMap map;
        public MapView(Context context) : base(context) { }

        public void GetMapAsync(IOnMapReadyCallback callback)
        {
            map ??= new GoogleMap(this);
            var context = SynchronizationContext.Current;
            if (context == null) callback.OnMapReady(map); else context.Post(_ => callback.OnMapReady(map), null);
        }
    }
}
