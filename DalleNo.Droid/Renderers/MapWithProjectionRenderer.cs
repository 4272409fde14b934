/*
 * Extends the Android map renderer. It shows a single marker for the element's Point, reports map
 * taps and taps on that marker back to the element as positions, and updates the element's
 * VisibleRegion each time the camera stops. Through IScreenCoordsToLocationConverter it also turns
 * screen points into coordinates for shared code. Map listeners are attached in OnElementChanged
 * when the native map already exists, otherwise in OnMapReady after GetMapAsync. A SaveMapCenter
 * message stores the camera target and zoom in settings, and Dispose removes that subscription.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Views;
using DalleNo.Droid.Renderers;
using DalleNo.SharedKernel;
using DalleNo.SharedKernel.Generic;
using static DalleNo.ViewModel.ViewModels;
using DalleNo.Views;
using DalleNo.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Maps.Android;
using Xamarin.Forms.Platform.Android;
using XLabs.Ioc;
using static DalleNo.ViewModel.MapSettingsRepository;
using static DalleNo.ViewModel.MessagingCenterMessages;

[assembly: ExportRenderer(typeof(MapWithProjection), typeof(MapWithProjectionRenderer))]

namespace DalleNo.Droid.Renderers {
    public class MapWithProjectionRenderer : MapRenderer, IScreenCoordsToLocationConverter
    {

        public MapWithProjectionRenderer() {
            // The handler does nothing while the native map is still null.
            MessagingCenter.Subscribe<SaveMapCenterMessage>(this, "SaveMapCenter", s => SaveCenterToSharedPreferences(), null);
        }

        void SaveCenterToSharedPreferences(){
            var map = NativeMap;
            if (map != null){
                var position = map.CameraPosition.Target;
                var z = map.CameraPosition.Zoom;
                saveMapSettings(new MapSettings( position.Latitude, position.Longitude, z), Resolver.Resolve<ISettings>());
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            MessagingCenter.Unsubscribe<SaveMapCenterMessage>(this, "SaveMapCenter");
        }
        private   Coordinate pos;
        private double? zoom;
        Android.Gms.Maps.Model.Marker marker;
        private bool flag = true;
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // Only Point changes are handled. The previous marker is removed first, so at most one
            // marker from this renderer is on the map.
            if (e.PropertyName == MapWithProjection.PointProperty.PropertyName)
            {
                var point = ((MapWithProjection)Map).Point;
                if (point != null)
                {
                    // The marker shown before gives way to the new one.
                    this.marker?.Remove();
                    // The label "ac" selects the current-position icon with an empty title. Any
                    // other label is shown as the title with the search icon.
                    if (point.Label == "ac")
                    {
                        var m = new MarkerOptions();
                        m.SetPosition(new LatLng(point.Position.Latitude, point.Position.Longitude));
                        m.SetTitle(string.Empty);
                        m.SetSnippet(point.Address);
                        m.SetIcon(BitmapDescriptorFactory
                            .FromResource(Resource.Drawable.info_current_position));
                        this.marker = NativeMap.AddMarker(m);
                    }
                    else
                    {
                        var m = new MarkerOptions();
                        m.SetPosition(new LatLng(point.Position.Latitude, point.Position.Longitude));
                        m.SetTitle(point.Label);
                        m.SetSnippet(point.Address);
                        m.SetIcon(BitmapDescriptorFactory
                            .FromResource(Resource.Drawable.info_search_position));
                        this.marker = NativeMap.AddMarker(m);
                    }
                }
                else
                {
                    // A null Point clears the marker, and resetting the field keeps later
                    // marker-click matching from using a removed marker.
                    if (this.marker != null)
                    {
                        this.marker.Remove();
                        this.marker = null;
                    }
                }
            }
        }

        void MoveToRegion(MapSpan span, bool animate)
        {

            var map = NativeMap;
            if (map == null)
                return;

            span = span.ClampLatitude(85, -85);

            var northEast = new LatLng(span.Center.Latitude + span.LatitudeDegrees / 2, span.Center.Longitude + span.LongitudeDegrees / 2);

            var cameraUpdate = CameraUpdateFactory.NewLatLngBounds(new LatLngBounds(new LatLng(span.Center.Latitude - span.LatitudeDegrees / 2, span.Center.Longitude - span.LongitudeDegrees / 2), northEast), 0);
            try {
                if (animate)
                    map.AnimateCamera(cameraUpdate);
                else
                    map.MoveCamera(cameraUpdate);
            } catch (Java.Lang.IllegalStateException iex) {

            }
        }
        /// <summary>
        /// Projects the four screen corners to map coordinates. It takes the larger latitude
        /// difference and the larger longitude difference across the two diagonals, and centres
        /// that span on the position passed in. Example: corner latitudes 10 and 12 on one diagonal
        /// and 10.5 and 11 on the other give a span of 2 degrees.
        /// </summary>
        void UpdateVisibleRegion(LatLng pos)
        {
            var map = NativeMap;
            if (map == null)
                return;

            var projection = map.Projection;
            var width = Control.Width;
            var height = Control.Height;

            var topLeft = projection.FromScreenLocation(new Android.Graphics.Point(0, 0));
            var topRight = projection.FromScreenLocation(new Android.Graphics.Point(width, 0));
            var bottomLeft = projection.FromScreenLocation(new Android.Graphics.Point(0, height));
            var bottomRight = projection.FromScreenLocation(new Android.Graphics.Point(width, height));

            var distanceTop = Math.Abs(topLeft.Latitude - bottomRight.Latitude);
            var distanceLeft = Math.Abs(topRight.Latitude - bottomLeft.Latitude);
            
            var latitudeDegrees = Math.Max(distanceTop, distanceLeft);

            var longitudeDegrees = Math.Max(Math.Abs(topLeft.Longitude - bottomRight.Longitude), Math.Abs(topRight.Longitude - bottomLeft.Longitude));
            ((MapWithProjection)Element).VisibleRegion = new MapSpan(new Position(pos.Latitude, pos.Longitude), latitudeDegrees, longitudeDegrees);
        }
        /// <summary>
        /// Setup runs only on first attachment, when there is no old element. It registers this
        /// renderer as the element's coordinate converter, then either requests the map or hooks
        /// events on the map that already exists.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Maps.Map> e) {
            base.OnElementChanged(e);
            var oldMap = e.OldElement;
            if (oldMap == null)
            {
                ((MapWithProjection)e.NewElement).CoordsConverter = this;
                if (NativeMap == null) {
                    // GetMapAsync calls back into OnMapReady, which attaches the listeners.
                    Control.GetMapAsync(this);
                } else {
                    NativeMap.SetPadding(0, 0, 0, 160);
                    NativeMap.MapClick += NativeMap_MapClick;
                    NativeMap.MarkerClick += this.NativeMap_MarkerClick;
                }
            }
        }

        void NativeMap_MapClick(object sender, GoogleMap.MapClickEventArgs e)
        {

            ((MapWithProjection)Element).OnTap(new Position( e.Point.Latitude, e.Point.Longitude));
        }
        /// <summary>
        /// Returns an empty list rather than null when the map, its projection or the input is
        /// missing. Otherwise each point is truncated to whole pixels and projected, keeping input
        /// order; e.g. (10.7, 20.2) is looked up at pixel (10, 20).
        /// </summary>
        public List<Coordinate> Convert(List<Point> points)
        {
            if (NativeMap == null || NativeMap.Projection == null || points == null)
                return new List<Coordinate>();
            return points.Select(p => {
                var pos = NativeMap.Projection.FromScreenLocation(new Android.Graphics.Point((int)p.X, (int)p.Y));
                return new Coordinate(pos.Latitude, pos.Longitude);
            })
                .ToList();
        }

        /// <summary>
        /// Sets 150 px of bottom padding and attaches the tap, marker and camera-idle handlers
        /// before the base setup runs. The idle handler reads the camera target anew each time it
        /// fires.
        /// </summary>
        protected override void OnMapReady(GoogleMap map)
        {
            NativeMap.SetPadding(0, 0, 0, 150);
            NativeMap.MapClick += NativeMap_MapClick;
            NativeMap.MarkerClick += this.NativeMap_MarkerClick;
            NativeMap.CameraIdle += (sender, e) => UpdateVisibleRegion(NativeMap.CameraPosition.Target);
            base.OnMapReady(map);
        }

        /// <summary>
        /// A marker click counts as a tap only when its position exactly equals the position of the
        /// marker this renderer placed; clicks on any other marker are ignored here.
        /// </summary>
        private void NativeMap_MarkerClick(object sender, GoogleMap.MarkerClickEventArgs e)
        {
            if (e.Marker != null && this.marker != null
                 && e.Marker.Position.Latitude == this.marker.Position.Latitude
                 && e.Marker.Position.Longitude == this.marker.Position.Longitude)
            {
                ((MapWithProjection)Element).OnTap(new Position(e.Marker.Position.Latitude, e.Marker.Position.Longitude));
            }
        }
        private bool _init = true;
    }
}
