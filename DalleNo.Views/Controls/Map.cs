/*
 * Extends Map with a starting region, a Tap event and a few bindable properties. The constructor
 * picks the starting span from saved map settings, or else from the device's country, and records
 * it as LastMoveToRegion. Later "MapMoveToRegion" messages replace LastMoveToRegion. Callers raise
 * Tap by passing a position to OnTap.
 */
using System;
using Xamarin.Forms.Maps;
using Xamarin.Forms;
using static DalleNo.ViewModel.ViewModels;
using DalleNo.ViewModel;
using XLabs.Ioc;
using DalleNo.SharedKernel.Generic;
using Microsoft.FSharp.Core;

namespace DalleNo.Views.Controls
{

	/// <summary>
	/// Carries the position given to OnTap to the Tap subscribers.
	/// </summary>
	public class TapEventArgs: EventArgs
	{
		public Position Position { get; set; }
	}

	public class MapWithProjection : Map
    {
		/// <summary>
		/// The constructor subscribes under this name. Only messages sent with a Map as sender and
		/// a MapSpan argument reach OnMoveToRegionMessage.
		/// </summary>
		const string MoveMessageName = "MapMoveToRegion";

		/// <summary>
		/// OneWayToSource: a converter set on the view is written back to the bound source.
		/// </summary>
		public static BindableProperty CoordsConverterProperty = BindableProperty.Create ("CoordsConverter", typeof(IScreenCoordsToLocationConverter), typeof(MapWithProjection), default(IScreenCoordsToLocationConverter), BindingMode.OneWayToSource);

		public IScreenCoordsToLocationConverter CoordsConverter
		{
			get { return (IScreenCoordsToLocationConverter)GetValue (CoordsConverterProperty); }
			set { SetValue (CoordsConverterProperty, value); }
		}
		public static BindableProperty PointProperty = BindableProperty.Create ("Point", typeof(Pin), typeof(MapWithProjection), default(Pin), BindingMode.OneWay);

		public Pin Point
		{
			get { return (Pin)GetValue (PointProperty); }
			set { SetValue (PointProperty, value); }
		} 

		public static BindableProperty MoveProperty = BindableProperty.Create ("Move", typeof(bool), typeof(MapWithProjection), false, BindingMode.OneWay);

		public bool Move
		{
			get { return (bool)GetValue (MoveProperty); }
			set { SetValue (MoveProperty, value); }
		} 
		public event EventHandler<TapEventArgs> Tap;

		/// <summary>
		/// Wraps the position in TapEventArgs and raises Tap through the virtual overload, so
		/// subclasses can intercept it.
		/// </summary>
		public void OnTap(Position coordinate) {
			OnTap (new TapEventArgs{Position=coordinate});
		}

		protected virtual void OnTap(TapEventArgs e)
		{
			// Copying the delegate first means a subscriber removed after the null check cannot
			// cause a null invocation.
			EventHandler<TapEventArgs> handler = Tap;
			if (handler != null)
				handler (this, e);
		}

        public MapWithProjection()
            : base(ComputeDefaultMapPosition())
        {
			// ComputeDefaultMapPosition runs again here, so LastMoveToRegion starts as a separate
			// span built from the same inputs as the one passed to the base.
			LastMoveToRegion = ComputeDefaultMapPosition ();
            MessagingCenter.Subscribe<Map, MapSpan>(this, MoveMessageName, OnMoveToRegionMessage);
        }

        void OnMoveToRegionMessage(Map sender, MapSpan region)
        {            
            // Only records the region; nothing here moves the map.
            LastMoveToRegion = region;
        }

		public MapSpan LastMoveToRegion { get; private set; }

        private MapSpan _visibleRegion;
        public MapSpan VisibleRegion
        {
            get { return _visibleRegion; }
            set
            {
                // An equal value returns before the null check. Assigning null while the field is
                // already null does nothing; any other null throws.
                if (_visibleRegion == value)
                {
                    return;
                }
                else if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // PropertyChanging is raised before the field is stored and PropertyChanged after
                // it.
                OnPropertyChanging("VisibleRegion");
                _visibleRegion = value;
                OnPropertyChanged("VisibleRegion");
            }
        }

        /// <summary>
        /// Checks sources in order: saved iOS settings, saved settings on other platforms, then a
        /// country default. An iOS device without saved settings also falls through to the country
        /// default.
        /// </summary>
        private static MapSpan ComputeDefaultMapPosition()
		{
            
            if (Device.RuntimePlatform == Device.iOS)
            {
                if (MapSettingsRepository.areMapSettings_iOS(Resolver.Resolve<ISettings>()))
                {
                    
                    // iOS settings hold the span size directly as latitude and longitude degrees.
                    var mapSettings = MapSettingsRepository.getMapSettings_iOS(Resolver.Resolve<ISettings>());
                    var span = new MapSpan(
                        new Position(mapSettings.Latitude, mapSettings.Longitude),  
                        mapSettings.ZoomLatitude,
                        mapSettings.ZoomLongitude
                    );
                    return span;
                }
            }
            else
            {
                FSharpOption<MapSettingsRepository.MapSettings> savedSettings = MapSettingsRepository.getMapSettings (Resolver.Resolve<ISettings> ());
                if (FSharpOption<MapSettingsRepository.MapSettings>.get_IsSome (savedSettings))
                {
                    MapSettingsRepository.MapSettings mapSettings = savedSettings.Value;
                    // Converts a zoom level to degrees by halving 360 per level. For example, zoom
                    // 4 gives 360 / 16 = 22.5 degrees in both directions.
                    double degrees = 360.0 / Math.Pow (2, mapSettings.Zoom);
                    var span = new MapSpan (
                        new Position (mapSettings.Latitude, mapSettings.Longitude),
                        degrees, 
                        degrees
                    );
                    return span;
                }
            }

			// Get the center based on language
			String cultureName = Resolver.Resolve<ILocalize>().GetTwoLetterISORegionName ();
			var coordinate = LocationOnCultureProvider.getLocation (cultureName);
			// Every switch branch overwrites the initial 6. Matching ignores case because the name
			// is upper-cased first.
			float scale = 6;
			switch (cultureName.ToUpper()) {
			case "PL":
				scale = 6;
				break;
			case "DE":
				scale = 5;
				break;
			case "ES":
				scale = 6;
				break;
			case "GB":
				scale = 6;
				break;
			case "US":
				scale = 3;
				break;
			default:
				scale = 5;
				break;
			}

			// Uses the same zoom-to-degrees rule as the saved settings. US (3) gives 45 degrees,
			// DE and any other country (5) give 11.25, and PL, ES and GB (6) give 5.625.
			var defaultDegrees = 360.0 / Math.Pow(2, scale);
			var mapSpan = new MapSpan (
                new Position(coordinate.Latitude, coordinate.Longitude), 
                defaultDegrees, 
                defaultDegrees
            );
			return mapSpan;
		}

    }
}
