/*
 * Reports the device as online when Android's ConnectivityManager has an active network that is
 * connected or connecting, and as offline when there is no active network.
 */
using Android.Net;
using Xamarin.Forms;
using ConnectivityManager = Android.Net.ConnectivityManager;
using Context = Android.Content.Context;
using DalleNo.ViewModel;

namespace DalleNo.Droid.Helpers
{
    public class ConnectivityHelper : IConnectivity
    {
        public bool IsOnline()
        {
            var networkInfo = ((ConnectivityManager)Forms.Context.GetSystemService(Context.ConnectivityService)).ActiveNetworkInfo;
            return networkInfo != null && networkInfo.IsConnectedOrConnecting;
        }
    }
}
