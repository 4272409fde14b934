/*
 * Supplies device coordinates through the Google Play services fused location client. Start
 * connects the client and clears the last fix; GetPosition and GetPositionWithUpdates each poll
 * for up to ten seconds until the client is connected, then either read the cached last location
 * or subscribe to updates and poll up to ten more seconds for OnLocationChanged to fill the shared
 * location field. Stop removes the subscription and disconnects. Connect is called only in Start,
 * so without it both get methods wait out the timeout and return (0, 0), while the Location
 * property returns null when no fix exists.
 */
using Android.App;
using Android.Gms.Common;
using Android.Gms.Location;
using Android.Locations;
using Android.OS;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Android.Gms.Common.Apis;
using DalleNo.ViewModel;
using DalleNo.SharedKernel;

namespace DalleNo.Droid
{
    public class LocationService : Java.Lang.Object, GoogleApiClient.IConnectionCallbacks, GoogleApiClient.IOnConnectionFailedListener, ILocationListener, ILocationService
    {
        #region Properties and constructors

        /// <summary>
        /// Built once in the constructor; each Start and Stop connects and disconnects this same
        /// client.
        /// </summary>
        private readonly GoogleApiClient apiClient;
        private readonly LocationRequest locRequest;
        /// <summary>
        /// Written by OnLocationChanged and read by the polling loop and the Location property;
        /// Start resets it to null.
        /// </summary>
        private Android.Locations.Location location;

        public Coordinate Location
        {
            get {
                if (location != null) {
                    return new Coordinate(location.Latitude, location.Longitude);
                }

                return null;
            }
        }

        public LocationService()
        {
            // This object is both the connection callback and the failure listener; those handlers
            // are empty, so connection state is seen only by polling IsConnected.
            apiClient = new GoogleApiClient.Builder(Forms.Context, this, this)
                .AddApi(LocationServices.API)
                .Build();

            locRequest = new LocationRequest();
        }
        #endregion

        #region Callback of api client
        public void OnConnected(Bundle connectionHint)
        {
        }

        public void OnConnectionFailed(ConnectionResult result)
        {
        }

        public void OnConnectionSuspended(int cause)
        {
        }

        public void OnLocationChanged(Android.Locations.Location location)
        {
            this.location = location;
        }
        #endregion

        #region ILocationService impl
        public void Start()
        {
            apiClient.Connect();
            // Cleared so a fix from an earlier session is not mistaken for a new one.
            location = null;
        }

        public async Task<Coordinate> GetPositionWithUpdates()
        {
            // Busy-waits on a pool thread for the connection, for at most ten seconds; the
            // spinning task ends with the delay.
            var timeout = Task.Delay(10 * 1000);
            await Task.WhenAny(
                Task.Run(() =>
                {
                    while (!apiClient.IsConnected && !timeout.IsCompleted)
                        ;
                }),
                timeout);


            if (apiClient.IsConnected)
            {
                // High accuracy, with updates requested every 1000 ms and accepted as often as
                // every 500 ms.
                locRequest.SetPriority(LocationRequest.PriorityHighAccuracy);
                locRequest.SetFastestInterval(500);
                locRequest.SetInterval(1000);

                await LocationServices.FusedLocationApi.RequestLocationUpdatesAsync(apiClient, locRequest, this).ConfigureAwait(false);

                // A second ten-second window starts only after the subscription call completes, so
                // the worst case is about twenty seconds plus that call's time.
                var fixTimeout = Task.Delay(10 * 1000);
                await Task.WhenAny(
                    Task.Run(() =>
                    {
                        while (location == null && !fixTimeout.IsCompleted)
                            ;
                    }),
                    fixTimeout).ConfigureAwait(false);

                // Copied to a local so the null check and the coordinate read use the same object
                // even if the callback replaces the field meanwhile.
                var result = location;
                if (result != null)
                {
                    return new Coordinate(result.Latitude, result.Longitude);
                }
            }

            // (0, 0) is returned both when connecting timed out and when no fix arrived in time.
            return new Coordinate(0d, 0d);
        }

        public async Task<Coordinate> GetPosition()
        {
            var timeout = Task.Delay(10 * 1000);
            await Task.WhenAny(
                Task.Run(() =>
                {
                    while (!apiClient.IsConnected && !timeout.IsCompleted)
                        ;
                }),
                timeout).ConfigureAwait(false);


            if (apiClient.IsConnected)
            {
                // Reads the cached last fix without subscribing to updates; it can be null, which
                // falls through to (0, 0).
                var result = LocationServices.FusedLocationApi.GetLastLocation(apiClient);
                if (result != null)
                {
                    return new Coordinate(result.Latitude, result.Longitude);
                }
            }

            return new Coordinate(0d, 0d);
        }

        async public void Stop()
        {
            if (apiClient.IsConnected)
            {
                // Updates are removed only while connected, the same state GetPositionWithUpdates
                // required before subscribing.
                await LocationServices.FusedLocationApi.RemoveLocationUpdates(apiClient, this);
            }
            // A client still connecting is disconnected too.
            apiClient.Disconnect();
        }

        public bool IsAvailable()
        {
            // Returns false when there is no Forms context; otherwise true if either the network
            // or the GPS provider is enabled.
            if (Forms.Context != null)
            {
                var locationManager = (LocationManager)Forms.Context.GetSystemService(Android.Content.Context.LocationService);
                if (locationManager.IsProviderEnabled(LocationManager.NetworkProvider) || locationManager.IsProviderEnabled(LocationManager.GpsProvider))
                {
                    return true;
                }
            }

            return false;
        }
        #endregion
    }
}
