/*
 * App widget provider that keeps the widget fresh by starting WidgetUpdateService. The service
 * starts on Android's standard update, when the hourly alarm set in OnEnabled fires, and when
 * UpdateWidget is called from app code. The last two arrive as ACTION_AUTO_UPDATE_WIDGET
 * broadcasts carrying widget ids and are handled in OnReceive. OnEnabled and OnDisabled also log
 * the widget's addition or removal through the Facebook app events logger, and OnDisabled cancels
 * the alarm.
 */
using System;
using Android.App;
using Android.Appwidget;
using Android.Content;
using Android.Runtime;
using Xamarin.Forms;
using Android.Widget;
using DalleNo.Meteogram.UI;
using DalleNo.SharedKernel;
using DalleNo.Droid.AppEvents;
using Android.Graphics.Drawables;

namespace DalleNo.Droid.Widget
{
    [BroadcastReceiver(Label = "DalleNo widget")]
    [IntentFilter(new string[] { "android.appwidget.action.APPWIDGET_UPDATE" })]
    [IntentFilter(new[] { "ACTION_AUTO_UPDATE_WIDGET" })]
    [MetaData("android.appwidget.provider", Resource = "@xml/dalleno_widget")]
    [Preserve]
    public class DalleNoWidget : AppWidgetProvider
    {
        // Used both in the intent filter and in the broadcasts built below; OnReceive compares it
        // ignoring case.
        public static string ACTION_AUTO_UPDATE_WIDGET = "ACTION_AUTO_UPDATE_WIDGET";
        // In milliseconds, one hour is 3,600,000.
        private const long OneHour = 60 * 60 * 1000;
        private const long OneMinute = 60 * 1000;

        public override void OnUpdate(Context context, AppWidgetManager appWidgetManager, int[] appWidgetIds)
        {
            // All drawing is left to the service, which rebuilds the views for every widget of
            // this provider.
            context.StartService(new Intent(context, typeof(WidgetUpdateService)));
        }

        public static void UpdateWidget()
        {
            // Relies on Forms.Context, so this can only run after Xamarin.Forms has been
            // initialised.
            var appWidgetManager = AppWidgetManager.GetInstance(Forms.Context);
            var ids = appWidgetManager.GetAppWidgetIds(new ComponentName(Forms.Context, Java.Lang.Class.FromType(typeof(DalleNoWidget)).Name));

            var intent = new Intent(Forms.Context, typeof(DalleNoWidget));
            intent.SetAction(DalleNoWidget.ACTION_AUTO_UPDATE_WIDGET);
            intent.PutExtra("appWidgetIds", ids);
            Forms.Context.SendBroadcast(intent);
        }

        public override void OnEnabled(Context context)
        {
            base.OnEnabled(context);
            if (context == null)
                return;
            var appWidgetManager = AppWidgetManager.GetInstance(context);
            var ids = appWidgetManager.GetAppWidgetIds(new ComponentName(context, Java.Lang.Class.FromType(typeof(DalleNoWidget)).Name));

            var intent = new Intent(ACTION_AUTO_UPDATE_WIDGET);
            intent.PutExtra("appWidgetIds", ids);
            // OnDisabled rebuilds a PendingIntent from request code 0 and this action to find and
            // cancel the same alarm.
            PendingIntent pending = PendingIntent.GetBroadcast(context, 0, intent, 0);
            var currentHour = DateTime.Now.Hour;
            Java.Util.Calendar calendar = Java.Util.Calendar.Instance;
            // The start time is the top of the current hour plus 20 ms: at 14:37 it is
            // 14:00:00.020, which is already past. The first alarm is therefore due at once and
            // then repeats about hourly.
            calendar.Set(Java.Util.CalendarField.HourOfDay, currentHour);
            calendar.Set(Java.Util.CalendarField.Minute, 0);
            calendar.Set(Java.Util.CalendarField.Second, 0);
            calendar.Set(Java.Util.CalendarField.Millisecond, 20);
            ((AlarmManager)context.GetSystemService(Context.AlarmService)).SetInexactRepeating(AlarmType.Rtc, calendar.TimeInMillis, DalleNoWidget.OneHour, pending);

            Xamarin.Facebook.FacebookSdk.ApplicationId = "YOUR_FACEBOOK_APP_ID";
            Xamarin.Facebook.FacebookSdk.ApplicationName = "DalleNo";
            Xamarin.Facebook.FacebookSdk.SdkInitialize(context);
            // The Lazy defers creating the Facebook logger until Logger first uses it.
            var eventLogger = new Logger(new Lazy<Xamarin.Facebook.AppEvents.AppEventsLogger>(
                                            () => Xamarin.Facebook.AppEvents.AppEventsLogger.NewLogger(context)));
            eventLogger.WidgetAddedToScreen();

        }

        public override void OnDisabled(Context context)
        {
            var intent = new Intent(ACTION_AUTO_UPDATE_WIDGET);
            AlarmManager alarmManager = (AlarmManager)context.GetSystemService(Context.AlarmService);
            // Intent equality ignores extras, so this intent without widget ids still matches the
            // alarm's PendingIntent and cancels it.
            alarmManager.Cancel(PendingIntent.GetBroadcast(context, 0, intent, 0));
            base.OnDisabled(context);

            Xamarin.Facebook.FacebookSdk.ApplicationId = "YOUR_FACEBOOK_APP_ID";
            Xamarin.Facebook.FacebookSdk.ApplicationName = "DalleNo";
            Xamarin.Facebook.FacebookSdk.SdkInitialize(context);
            var eventLogger = new Logger(new Lazy<Xamarin.Facebook.AppEvents.AppEventsLogger>(
                                            () => Xamarin.Facebook.AppEvents.AppEventsLogger.NewLogger(context)));
            eventLogger.WidgetDeletedFromScreen();
        }

        public override void OnReceive(Context context, Intent intent)
        {

            base.OnReceive(context, intent);
            if (context == null)
                return;
            // Other actions were already handled by base.OnReceive, which calls OnUpdate for the
            // standard update broadcast.
            if (!string.Equals(ACTION_AUTO_UPDATE_WIDGET, intent.Action, System.StringComparison.OrdinalIgnoreCase))
                return;
            var extras = intent.Extras;
            if (extras == null)
                return;
            var ids = extras.GetIntArray("appWidgetIds");
            // The service starts only when the broadcast lists at least one widget id.
            if (ids != null && ids.Length > 0)
            {
                context.StartService(new Intent(context, typeof(WidgetUpdateService)));
            }
        }
    }
}
