// Stand-in for Firebase Analytics (Firebase.Analytics): MainActivity only gets the app's instance and keeps it.
using Android.Content;

namespace Firebase.Analytics
{
    public sealed class FirebaseAnalytics : Java.Lang.Object
    {
        static readonly FirebaseAnalytics instance = new FirebaseAnalytics();
        FirebaseAnalytics() { }
        public static FirebaseAnalytics GetInstance(Context context) => instance;
    }
}
