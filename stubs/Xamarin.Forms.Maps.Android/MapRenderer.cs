// Stand-in for Xamarin.Forms.Maps' Android map renderer (Xamarin.Forms.Maps.Android.MapRenderer), the base of
// DalleNo.Droid's MapWithProjectionRenderer: it shows the Forms map in the Google map stand-in's view.
using System.ComponentModel;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms.Maps.Android
{
    /// <summary>
    /// Shows a Forms map in a Google map view: the map opens at the element's region, follows its MoveToRegion
    /// requests and its scroll and zoom switches. Subclasses get the Google map in OnMapReady.
    /// </summary>
    public class MapRenderer : ViewRenderer<Map, MapView>, IOnMapReadyCallback
    {
        const string MoveMessageName = "MapMoveToRegion";

        protected GoogleMap NativeMap { get; private set; }

        protected Map Map => Element;

        protected override void OnElementChanged(ElementChangedEventArgs<Map> e)
        {
            base.OnElementChanged(e);
            if (e.OldElement != null)
                MessagingCenter.Unsubscribe<Map, MapSpan>(this, MoveMessageName);
            if (e.NewElement == null)
                return;
            if (Control == null)
                SetNativeControl(new MapView(Context));
            MessagingCenter.Subscribe<Map, MapSpan>(this, MoveMessageName, (map, span) => MoveToRegion(span, true), e.NewElement);
        }

        void IOnMapReadyCallback.OnMapReady(GoogleMap map)
        {
            NativeMap = map;
            OnMapReady(map);
        }

        protected virtual void OnMapReady(GoogleMap map)
        {
            UpdateGestures();
            MoveToRegion(Map.LastMoveToRegion, false);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Map.HasScrollEnabledProperty.PropertyName || e.PropertyName == Map.HasZoomEnabledProperty.PropertyName)
                UpdateGestures();
        }

        void UpdateGestures()
        {
            if (NativeMap == null)
                return;
            NativeMap.UiSettings.ScrollGesturesEnabled = Map.HasScrollEnabled;
            NativeMap.UiSettings.ZoomGesturesEnabled = Map.HasZoomEnabled;
            NativeMap.UiSettings.ZoomControlsEnabled = Map.HasZoomEnabled;
        }

        void MoveToRegion(MapSpan span, bool animate)
        {
            if (NativeMap == null || span == null)
                return;
            span = span.ClampLatitude(85, -85);
            var update = CameraUpdateFactory.NewLatLngBounds(new LatLngBounds(
                new LatLng(span.Center.Latitude - span.LatitudeDegrees / 2, span.Center.Longitude - span.LongitudeDegrees / 2),
                new LatLng(span.Center.Latitude + span.LatitudeDegrees / 2, span.Center.Longitude + span.LongitudeDegrees / 2)), 0);
            try
            {
                if (animate) NativeMap.AnimateCamera(update); else NativeMap.MoveCamera(update);
            }
            catch (Java.Lang.IllegalStateException) { }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                MessagingCenter.Unsubscribe<Map, MapSpan>(this, MoveMessageName);
            base.Dispose(disposing);
        }
    }
}
