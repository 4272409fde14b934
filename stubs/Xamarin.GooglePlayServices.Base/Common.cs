// Stand-in for Google Play services' base (Android.Gms.Common, Android.Gms.Common.Apis): the API client that
// LocationService builds and connects. Play services are always there, so Connect connects at once and says so.
using Android.Content;
using Android.OS;

namespace Android.Gms.Common
{
    public class ConnectionResult : Java.Lang.Object { }
}

namespace Android.Gms.Common.Apis
{
    /// <summary>A Play services API a client can be built for (e.g. LocationServices.API).</summary>
    public class Api : Java.Lang.Object { }

    public abstract class GoogleApiClient : Java.Lang.Object
    {
        public interface IConnectionCallbacks
        {
            void OnConnected(Bundle connectionHint);
            void OnConnectionSuspended(int cause);
        }

        public interface IOnConnectionFailedListener
        {
            void OnConnectionFailed(ConnectionResult result);
        }

        public abstract bool IsConnected { get; }
        public abstract void Connect();
        public abstract void Disconnect();

        public class Builder
        {
            readonly IConnectionCallbacks connected;
            public Builder(Context context, IConnectionCallbacks connectedListener, IOnConnectionFailedListener connectionFailedListener) { connected = connectedListener; }
            public Builder AddApi(Api api) => this;
            public GoogleApiClient Build() => new Client(connected);
        }

        sealed class Client : GoogleApiClient
        {
            readonly IConnectionCallbacks callbacks;
            volatile bool isConnected;
            public Client(IConnectionCallbacks callbacks) { this.callbacks = callbacks; }
            public override bool IsConnected => isConnected;
            public override void Connect()
            {
                if (isConnected) return;
                isConnected = true;
                callbacks?.OnConnected(null);
            }
            public override void Disconnect() => isConnected = false;
        }
    }
}
