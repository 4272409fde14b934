/*
 * An IntentService rebuilds the home-screen widget each time DalleNoWidget starts it. buildUpdate
 * loads the unit and language settings and the saved widget data. It refreshes that data through
 * Services.updateWidgetData with a point meteogram data provider and saves any new data. It then
 * fills a point or track layout from the first entry for the current time; without saved data it
 * shows a no-data layout that opens SplashActivity. OnHandleIntent pushes the result to every
 * widget of the provider, and the static day and hour of the last entry shown carry over between
 * runs in one process.
 */
using System;
using System.Net.Http;
using Android.App;
using Android.Appwidget;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Interop;
using Java.Lang;
using DalleNo.SharedKernel;
using DalleNo.Meteogram.UI;
using DalleNo.Widget;
using DalleNo.ExternalAPIs;
using Xamarin.Forms.Platform.Android;
using Debug = System.Diagnostics.Debug;
using DalleNo.SharedKernel.Generic;
using Android.Graphics;

namespace DalleNo.Droid.Widget
{
    [Preserve]
    [Service]
    public class WidgetUpdateService : IntentService
    {
        /// <summary>
        /// These hold the day and hour of the entry last put on the widget, and are -1 until one is
        /// shown in this process. Both are fed back to updateWidgetData on the next run and are
        /// static so they outlive a single service instance.
        /// </summary>
        private static int dayDisplayed = -1;
        private static int hourDisplayed = -1;

        /// <summary>
        /// Builds the widget view from the saved widget data. Returns null if anything throws; the
        /// catch below writes the error out.
        /// </summary>
        public RemoteViews buildUpdate(Context context)
        {
            RemoteViews updateViews = null;

            try
            {
                WidgetSettings settings = new WidgetSettings(context);
                // Passed as the defaults argument to each unit lookup below.
                DefaultSettings defaultSettings = new DefaultSettings("KM/H", "CELSIUS (C)", "MPH");
                var temperatureUnit = DalleNo.SharedKernel.Generic.Settings.SettingsRepository.getTemperatureUnit(settings, defaultSettings);
                var windSpeedUnit = DalleNo.SharedKernel.Generic.Settings.SettingsRepository.getWindSpeedUnit(settings, defaultSettings);
                var speedUnit = DalleNo.SharedKernel.Generic.Settings.SettingsRepository.getSpeedUnit(settings, defaultSettings);
                // The language lookup gets an empty string as its second argument, where the
                // activities pass the device language.
                var language = DalleNo.SharedKernel.Generic.Settings.SettingsRepository.getLanguage(settings,"");

                var widgetDataOption = WidgetRepository.getWidgetData(settings);
                if (widgetDataOption.IsSome)
                {
                    WidgetData widgetData = ((WidgetRepository.WidgetOption.Some)widgetDataOption).Item;
                    // Every fetch made through this function creates a new HttpClient; the
                    // provider is built with the chosen temperature and wind units.
                    var pointMeteogram = PointMeteogramUIBuilder.dataProviderForPoint(language, (url) => new HttpClient().GetStringAsync(url), temperatureUnit, windSpeedUnit);
                    // A Some result replaces the data in memory and in settings; with None the
                    // saved data is shown unchanged.
                    var updatedWidgetData = Services.updateWidgetData(widgetData, pointMeteogram, dayDisplayed, hourDisplayed, DateTime.Now);
                    if (updatedWidgetData.IsSome)
                    {
                        widgetData = ((WidgetRepository.WidgetOption.Some)updatedWidgetData).Item;
                        WidgetRepository.saveWidgetData(widgetData, settings);
                    }
                    // The first entry for the current time drives every field set below.
                    WidgetWeatherEntry firstEntry = widgetData.FirstEntry(DateTime.Now);
                    if (widgetData.IsPointWidget)
                    {
                        updateViews = new RemoteViews(context.PackageName,
                            Resource.Layout.widget_point);
                        Intent StartPointMeteogramIntent = new Intent(context, typeof(StartPointMeteogramActivity));
                        StartPointMeteogramIntent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop
                                                                    | ActivityFlags.NewTask);
                        StartPointMeteogramIntent.PutExtra("Meteogram", "ShowMeteogram");
                        // Point and track use different request codes (1 and 2) so their
                        // PendingIntents do not replace each other; each can be tapped again and again.
                        PendingIntent pendingIntentSP = PendingIntent.GetActivity(context, 1, StartPointMeteogramIntent, PendingIntentFlags.UpdateCurrent);
                        updateViews.SetOnClickPendingIntent(Resource.Id.widget_loc_name, pendingIntentSP);

                    }
                    else
                    {
                        updateViews = new RemoteViews(context.PackageName,
                            Resource.Layout.widget_track);
                        Intent StartTrackMeteogramIntent = new Intent(context, typeof(StartTrackMeteogramActivity));
                        StartTrackMeteogramIntent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop
                                                                    | ActivityFlags.NewTask);
                        StartTrackMeteogramIntent.PutExtra("Meteogram", "ShowMeteogram");
                        PendingIntent pendingIntentTP = PendingIntent.GetActivity(context, 2, StartTrackMeteogramIntent, PendingIntentFlags.UpdateCurrent);
                        updateViews.SetOnClickPendingIntent(Resource.Id.widget_loc_name, pendingIntentTP);
                    }

                    updateViews.SetTextViewText(Resource.Id.widget_loc_name, string.Format("{0}", widgetData.Name()));
                    updateViews.SetTextViewText(Resource.Id.widget_day_name, string.Format(" {0}", Formatting.getShortDayName(firstEntry.Date.FullDate)));
                    updateViews.SetTextViewText(Resource.Id.widget_hours, string.Format(" {0}", firstEntry.Date.FullDate.ToString("HH:mm")));

                    var temperature = DalleNo.SharedKernel.Temperature.NewTemperature(firstEntry.Temperature.TemperatureCelsius, TemperatureUnit.Celsius);
                    // The temperature is stored in Celsius, converted to the chosen unit and cut
                    // toward zero by the int cast: 21.8 shows 21 and -3.7 shows -3.
                    updateViews.SetTextViewText(Resource.Id.widget_yearT, ((int)temperature.GetValueIn(temperatureUnit)).ToString());
                    var color = firstEntry.Temperature.TemperatureColorRef;
                    // Each colour part is scaled by 255 and truncated to a byte, so 0.5 becomes
                    // 127 and 1.0 becomes 255.
                    Android.Graphics.Color  temperatureColor = new Android.Graphics.Color((byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255));
                    updateViews.SetTextColor(Resource.Id.widget_yearT, temperatureColor);

                    updateViews.SetTextViewText(Resource.Id.widget_tunit, temperatureUnit.ToString());

                    // The drawable name is the Weather value lower-cased without its last four
                    // characters, so "Rain1234" gives "rain". A value shorter than four characters
                    // throws into the catch below.
                    var weatherImageResource = getResourceId(context, firstEntry.Weather.Substring(0, firstEntry.Weather.Length - 4).ToLower(), context.PackageName);
                    updateViews.SetImageViewResource(Resource.Id.widgetweather, weatherImageResource);

                    var wind = WindSpeed.NewWindSpeed(firstEntry.WindSpeedMetersPerSec, WindSpeedUnit.MeterPerSecond);
                    // Wind is stored in metres per second, then converted and truncated the same
                    // way as the temperature.
                    updateViews.SetTextViewText(Resource.Id.widgetwindvalue, ((int)wind.GetValueIn(windSpeedUnit)).ToString());
                    updateViews.SetTextViewText(Resource.Id.widgetwindunit, windSpeedUnit.ToString());

                    // The wind and precipitation icons are found with the same name rule as the
                    // weather icon.
                    var windImageResource = getResourceId(context, firstEntry.Wind.Substring(0, firstEntry.Wind.Length - 4).ToLower(), context.PackageName);
                    updateViews.SetImageViewResource(Resource.Id.widgetwind, windImageResource);

                    // Pressure is shown as stored, with a fixed hPa label.
                    updateViews.SetTextViewText(Resource.Id.widgetpressurevalue, firstEntry.Pressure.ToString());
                    updateViews.SetTextViewText(Resource.Id.widgetpressuretextview, "hPa");

                    var imageResourcePrecipitation = getResourceId(context, firstEntry.Expect.Substring(0, firstEntry.Expect.Length - 4).ToLower(), context.PackageName);
                    updateViews.SetImageViewResource(Resource.Id.widgetprecipitation, imageResourcePrecipitation);

                    if (widgetData.IsTrackWidget)
                    {
                        // The distance string is parsed with its own stored unit, converted into
                        // the chosen speed unit and shown truncated with that unit's display
                        // label.
                        var stored = DalleNo.SharedKernel.Distance.NewDistance(double.Parse(firstEntry.Distance), SpeedUnit.From(firstEntry.DistanceUnit));
                        var distance = DalleNo.SharedKernel.Distance.NewDistance(stored.GetValueIn(speedUnit), speedUnit);
                        updateViews.SetTextViewText(Resource.Id.widgetdistance, ((int)distance.Value).ToString());
                        updateViews.SetTextViewText(Resource.Id.widget_spunit, distance.GetDisplayUnit());
                    }
                    // These are recorded only after every view is filled, so an exception earlier
                    // leaves the previous values in place.
                    dayDisplayed = firstEntry.Date.FullDate.Day;
                    hourDisplayed = firstEntry.Date.FullDate.Hour;
                }
                else {
                    updateViews = new RemoteViews(context.PackageName,
                           Resource.Layout.widget_no_data);
                    Intent NoMeteogramIntent = new Intent(context, typeof(SplashActivity));
                    NoMeteogramIntent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop
                                                                | ActivityFlags.NewTask);
                    // Request code 0 keeps this click intent apart from the point (1) and track
                    // (2) intents.
                    PendingIntent pendingIntentNM = PendingIntent.GetActivity(context, 0, NoMeteogramIntent, 0);
                    updateViews.SetOnClickPendingIntent(Resource.Id.widget_loc_name, pendingIntentNM);
                    // The message is localised with the service's own current locale.
                    updateViews.SetTextViewText(Resource.Id.widget_years_page, new Localize(this.Resources.Configuration.Locale).GetString("NoMeteogramForWidgetSelectedText"));
                }
            }
            catch (System.Exception ex)
            {
                Debug.WriteLine(ex);
            }

            return updateViews;

        }

        public static int getResourceId(Context context, string name, string packageName)
        {
            // Looks up a drawable by name in the given package; Android returns 0 when none has
            // that name.
            return context.Resources.GetIdentifier(name, "drawable", packageName);
        }

        public static int getResId(string variableName)
        {
            // Looks the name up as a field of the Java class obtained for Resource.Drawable and
            // reads it as a static int, so the instance passed is null.
            Java.Lang.Class type = Java.Lang.Class.FromType(typeof(Resource.Drawable));
            Java.Lang.Reflect.Field field = type.GetField(variableName);
            return field.GetInt(null);
        }

        protected override void OnHandleIntent(Intent intent)
        {
            // OnHandleIntent runs on the IntentService worker thread, which keeps the network work
            // inside buildUpdate off the UI thread.
            RemoteViews updateViews = buildUpdate(this);
            // A failed build keeps the views shown before.
            if (updateViews == null)
                return;

            // Updating by the provider's ComponentName applies the views to every widget instance
            // of DalleNoWidget.
            ComponentName thisWidget = new ComponentName(this, Java.Lang.Class.FromType(typeof(DalleNoWidget)).Name);
            AppWidgetManager manager = AppWidgetManager.GetInstance(this);
            manager.UpdateAppWidget(thisWidget, updateViews);
        }
    }
}
