/*
 * Three full-screen activities each show the splash drawable, store the device language through
 * SettingsRepository.getLanguage and then open MainActivity. The launcher splash waits one second
 * after resuming. The point and track variants are opened from the widget's click intents in
 * WidgetUpdateService; they wait 300 ms and 120 ms and pass "Point" or "Track" under the "Type"
 * extra. All three are declared NoHistory, so none stays on the back stack once it is left.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using DalleNo.SharedKernel;
using DalleNo.SharedKernel.Generic;

namespace DalleNo.Droid
{
    [Activity(Label = "DalleNo",
              Icon = "@drawable/icon",
              MainLauncher = true,
              NoHistory = true,
              ScreenOrientation = ScreenOrientation.Locked)]
    public class SplashActivity : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            // A window feature has to be requested before any content view is set.
            this.RequestWindowFeature(WindowFeatures.NoTitle);
            Settings settings = new Settings();
            // The language name is given in English, such as "French" for a French locale. The US
            // and GB countries get the variant names below instead.
            var displayLanguage = Java.Util.Locale.Default.GetDisplayLanguage(Java.Util.Locale.English);
            if (Java.Util.Locale.Default.Country == "US") { 
                displayLanguage = "English (USA)"; 
            }
            if (Java.Util.Locale.Default.Country == "GB")
            { 
                displayLanguage = "English (UK)"; 
            }

            // Runs before base.OnCreate and before any view is set up.
            DalleNo.SharedKernel.Generic.Settings.SettingsRepository.getLanguage(settings, displayLanguage);
            base.OnCreate(bundle);
            Window.AddFlags(WindowManagerFlags.Fullscreen);
            // A plain layout filling the screen, with the splash drawable as its background, is
            // the only content.
            var layout = new LinearLayout(this) { LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent) };
            layout.SetBackgroundResource(Resource.Drawable.splash);
            SetContentView(layout);
        }

        protected override async void OnResume()
        {
            base.OnResume();
            // Holds the splash for one second on each resume before MainActivity starts.
            await Task.Delay(1000);
            await Task.Run(() =>
                {
                    this.StartActivity(typeof(MainActivity));
                });
        }
    }

    [Activity(Label = "DalleNo",
              Icon = "@drawable/icon",
              LaunchMode = LaunchMode.SingleTop,
              MainLauncher = false,
              NoHistory = true)]
    public class StartPointMeteogramActivity : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            this.RequestWindowFeature(WindowFeatures.NoTitle);
            base.OnCreate(bundle);
            Window.AddFlags(WindowManagerFlags.Fullscreen);
        }

        protected override async void OnResume()
        {
            base.OnResume();

            // Unlike SplashActivity, the language and layout are set in OnResume, so they run
            // again on every resume.
            Settings settings = new Settings();
            var displayLanguage = Java.Util.Locale.Default.GetDisplayLanguage(Java.Util.Locale.English);
            if (Java.Util.Locale.Default.Country == "US") { 
                displayLanguage = "English (USA)"; 
            }
            if (Java.Util.Locale.Default.Country == "GB")
            { 
                displayLanguage = "English (UK)"; 
            }
            DalleNo.SharedKernel.Generic.Settings.SettingsRepository.getLanguage(settings, displayLanguage);

            var layout = new LinearLayout(this) { LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent) };
            layout.SetBackgroundResource(Resource.Drawable.splash);
            SetContentView(layout);

            // After a 300 ms pause, MainActivity is started with "Type" set to "Point" in its
            // extras.
            await Task.Delay(300);
            var intent = new Android.Content.Intent(this, typeof(MainActivity));

            var extras = new Bundle();
            extras.PutString("Type", "Point");
            intent.PutExtras(extras);

            StartActivity(intent);
            // Finish closes this activity right after MainActivity is started, so going back skips
            // it.
            Finish();
        }
    }

    /// <summary>
    /// Same flow as StartPointMeteogramActivity, but with SplashTheme, a 120 ms pause, NewTask on
    /// the intent and "Track" as the Type extra.
    /// </summary>
    [Activity(Label = "DalleNo",
              Theme = "@style/SplashTheme",
              Icon = "@drawable/icon",
              LaunchMode = LaunchMode.SingleTop,
              MainLauncher = false,
              NoHistory = true)]
    public class StartTrackMeteogramActivity : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            this.RequestWindowFeature(WindowFeatures.NoTitle);
            base.OnCreate(bundle);
            Window.AddFlags(WindowManagerFlags.Fullscreen);
        }

        protected override async void OnResume()
        {
            base.OnResume();
            Settings settings = new Settings();
            var displayLanguage = Java.Util.Locale.Default.GetDisplayLanguage(Java.Util.Locale.English);
            if (Java.Util.Locale.Default.Country == "US") { 
                displayLanguage = "English (USA)"; 
            }
            if (Java.Util.Locale.Default.Country == "GB")
            { 
                displayLanguage = "English (UK)"; 
            }
            DalleNo.SharedKernel.Generic.Settings.SettingsRepository.getLanguage(settings, displayLanguage);

            var layout = new LinearLayout(this) { LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent) };
            layout.SetBackgroundResource(Resource.Drawable.splash);
            SetContentView(layout);

            await Task.Delay(120);
            var intent = new Android.Content.Intent(this, typeof(MainActivity));

            var extras = new Bundle();
            intent.AddFlags(ActivityFlags.NewTask);
            extras.PutString("Type", "Track");
            intent.PutExtras(extras);

            StartActivity(intent);
            Finish();
        }
    }
}
