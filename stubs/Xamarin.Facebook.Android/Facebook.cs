// Stand-in for the Facebook SDK's app events (Xamarin.Facebook, Xamarin.Facebook.AppEvents), as MainActivity, DalleNoWidget
// and AppEvents.Logger use them. Nothing is sent anywhere: the events logged are kept, in order, in AppEventsLogger.Logged.
using System.Collections.Concurrent;
using Android.Content;
using Android.OS;

namespace Xamarin.Facebook
{
    public static class FacebookSdk
    {
        public static string ApplicationId { get; set; }
        public static string ApplicationName { get; set; }
        public static bool IsDebugEnabled { get; set; }
        public static void SdkInitialize(Context applicationContext) { }
        public static void AddLoggingBehavior(LoggingBehavior behavior) { }
    }

    public sealed class LoggingBehavior : Java.Lang.Object
    {
        LoggingBehavior() { }
        public static LoggingBehavior AppEvents { get; } = new LoggingBehavior();
    }
}

namespace Xamarin.Facebook.AppEvents
{
    public static class AppEventsConstants
    {
        public const string EventNameSearched = "searched", EventParamSearchString = "search_string", EventNamePurchased = "purchased";
    }

    public sealed class AppEventsLogger : Java.Lang.Object
    {
        /// <summary>Every event logged (name and parameters), app activations and deactivations included.</summary>
        public static ConcurrentQueue<(string Name, Bundle Parameters)> Logged { get; } = new ConcurrentQueue<(string, Bundle)>();

        AppEventsLogger() { }
        public static AppEventsLogger NewLogger(Context context) => new AppEventsLogger();
        public static void ActivateApp(Context context) => Logged.Enqueue(("activate_app", null));
        public static void DeactivateApp(Context context) => Logged.Enqueue(("deactivate_app", null));
        public void LogEvent(string eventName) => Logged.Enqueue((eventName, null));
        public void LogEvent(string eventName, Bundle parameters) => Logged.Enqueue((eventName, parameters));
    }
}
