// Stand-in for Xamarin.Forms.Maps' Android start-up (Xamarin.FormsMaps.Init, called by MainActivity.OnCreate after Forms.Init).
// The maps SDK it would prepare is itself a stand-in (stubs/Xamarin.GooglePlayServices.Maps) that needs no preparing.
using Android.App;
using Android.OS;

namespace Xamarin
{
    public static class FormsMaps
    {
        public static void Init(Activity activity, Bundle bundle) { }
    }
}
