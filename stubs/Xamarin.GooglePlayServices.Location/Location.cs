// Stand-in for Google Play services' fused location provider (Android.Gms.Location), as LocationService uses it.
// The device stands where env ANDROID_LOCATION says ("latitude,longitude", as the Android stand-in's LocationManager
// reads it); unset, there is no position: no last location and no updates.
using System;
using System.Globalization;
using System.Threading.Tasks;
using Android.Gms.Common.Apis;
using ALocation = Android.Locations.Location;

namespace Android.Gms.Location
{
    public interface ILocationListener
    {
        void OnLocationChanged(ALocation location);
    }

    public class LocationRequest : Java.Lang.Object
    {
        public const int PriorityHighAccuracy = 100;
        public LocationRequest SetPriority(int priority) => this;
        public LocationRequest SetInterval(long millis) => this;
        public LocationRequest SetFastestInterval(long millis) => this;
    }

    public interface IFusedLocationProviderApi
    {
        ALocation GetLastLocation(GoogleApiClient client);
        Task RequestLocationUpdatesAsync(GoogleApiClient client, LocationRequest request, ILocationListener listener);
        Task RemoveLocationUpdates(GoogleApiClient client, ILocationListener listener);
    }

    public static class LocationServices
    {
        public static Api API { get; } = new Api();
        public static IFusedLocationProviderApi FusedLocationApi { get; } = new FusedLocationProvider();

        /// <summary>The position does not move, so a request for updates gets it once.</summary>
        sealed class FusedLocationProvider : IFusedLocationProviderApi
        {
            static ALocation Current()
            {
                var parts = Environment.GetEnvironmentVariable("ANDROID_LOCATION")?.Split(',');
                if (parts?.Length != 2) return null;
                return new ALocation("fused")
                {
                    Latitude = double.Parse(parts[0], CultureInfo.InvariantCulture),
                    Longitude = double.Parse(parts[1], CultureInfo.InvariantCulture),
                };
            }

            public ALocation GetLastLocation(GoogleApiClient client) => Current();

            public Task RequestLocationUpdatesAsync(GoogleApiClient client, LocationRequest request, ILocationListener listener)
            {
                var location = Current();
                if (location != null) listener.OnLocationChanged(location);
                return Task.CompletedTask;
            }

            public Task RemoveLocationUpdates(GoogleApiClient client, ILocationListener listener) => Task.CompletedTask;
        }
    }
}
