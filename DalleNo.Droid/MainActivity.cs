/*
 * Hosts the Xamarin.Forms app on Android and starts it up: OnCreate sets the toolbar and tab
 * layouts, initializes Forms and maps, fills the TinyIoC container once per process, sets up the
 * Facebook, AdMob and Firebase SDKs, applies the saved language, and loads App. It then hands App
 * two delegates for the toolbar logo and subscribes to MessagingCenter events that refresh the
 * home-screen widget or restart the app on a language change. Lifecycle overrides keep
 * App.IsBackgrounded current and pass billing results to the billing service. When the activity is
 * launched from a widget, HandleIntent reads the widget data saved in settings and opens the
 * matching meteogram.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Gms.Ads;
using Android.Util;
using Xamarin;
using Xamarin.Facebook;
using Xamarin.Facebook.AppEvents;
using Xamarin.InAppBilling.Utilities;
using Firebase.Analytics;
using DalleNo.Droid.AppEvents;
using DalleNo.Droid.Ads;
using DalleNo.Droid.Billing;
using DalleNo.Droid.Helpers;
using DalleNo.Droid.Widget;
using DalleNo.SharedKernel;
using DalleNo.SharedKernel.Generic;
using DalleNo.SharedKernel.Generic.Settings;
using DalleNo.Subscriptions;
using DalleNo.ViewModel;
using DalleNo.ViewModel.HttpClientPool;
using DalleNo.Views;
using DalleNo.Widget;
using static DalleNo.Widget.WidgetData;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Xamarin.Forms;
using XLabs.Ioc;
using XLabs.Ioc.TinyIOC;
using Device = Xamarin.Forms.Device;
using Path = DalleNo.SharedKernel.RoadPath.Path;
using SettingsRepository = DalleNo.SharedKernel.Generic.Settings.SettingsRepository;

namespace DalleNo.Droid
{
    /// <summary>
    /// Orientation and screen-size changes are declared as handled, so rotating the device calls
    /// OnConfigurationChanged instead of recreating the activity and running OnCreate again.
    /// </summary>
    [Activity(Label = "DalleNo", Icon = "@drawable/icon", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        FirebaseAnalytics analytics;

        protected override async void OnCreate(Bundle bundle)
        {
            App.IsBackgrounded = false;
            // Both layout resources must be set before base.OnCreate, which is when
            // FormsAppCompatActivity reads them.
            global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity.ToolbarResource = Resource.Layout.toolbar;
            global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity.TabLayoutResource = Resource.Layout.tabs;
            base.OnCreate(bundle);

            global::Xamarin.Forms.Forms.Init(this, bundle);
            
            FormsMaps.Init(this, bundle);

            // The resolver is static and outlives the activity, so a later OnCreate in the same
            // process reuses the existing registrations instead of building a second set of
            // services.
            if (!Resolver.IsSet)
            {
                SetIoC();
            }

            FacebookSdk.ApplicationId = "YOUR_FACEBOOK_APP_ID";
            FacebookSdk.ApplicationName = "DalleNo";
            FacebookSdk.SdkInitialize(this);
            FacebookSdk.IsDebugEnabled = true; 
            FacebookSdk.AddLoggingBehavior(LoggingBehavior.AppEvents);
            // Localization resources are read from the first loaded assembly whose name contains
            // "ViewModel"; First throws if no such assembly is loaded when a resource is
            // requested.
            LocationOnCultureProvider.getResourceStreamFunc = resourceName => AppDomain.CurrentDomain.GetAssemblies()
                .First(asm => asm.GetName().Name.Contains("ViewModel")).GetManifestResourceStream(resourceName);
            
            // This runs after SetIoC, because it resolves ISettings and ILocalize, and before
            // LoadApplication, so the first page already uses the chosen language.
            SetUserSettings();
            LoadApplication(new App());

            // The toolbar is looked up only after LoadApplication, and the logo gets the same
            // reset listener that AssignClickListenerToLogo adds again later if it is missing.
            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            toolbar.Title = "";
            var logo = toolbar.FindViewById<ImageView>(Resource.Id.HeaderTitle);
            logo.SetOnClickListener(new ResetStateListener());

            AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;
            AndroidEnvironment.UnhandledExceptionRaiser += AndroidEnvironmentOnUnhandledExceptionRaiser;
            // The shared App holds these delegates so Forms code can change the Android toolbar
            // logo without referring to this activity.
            App.ChangeLogo = ChangeLogo;
            App.AssignHomeBack = AssignClickListenerToLogo;

            var appId = "YOUR_ADMOB_APP_ID";

            MobileAds.Initialize(ApplicationContext, appId);

            analytics = FirebaseAnalytics.GetInstance(this);

            // On a language change, the map center is saved first and the widget is refreshed
            // before the process is ended by restartActivity, so neither is lost; any exception
            // from the restart is swallowed.
            MessagingCenter.Subscribe<Object>(this, EventBus.LanguageChangedEvent,
                _ =>
                {
                    MessagingCenter.Send(new SaveMapCenterMessage(), "SaveMapCenter");
                    ((Localize)Resolver.Resolve<ILocalize>()).updateConfig(this, BaseContext.Resources.Configuration);
                    DalleNoWidget.UpdateWidget();
                    try { restartActivity(); }
                    catch (Exception) { }
                });
            MessagingCenter.Subscribe<Object>(this, EventBus.TemperatureChangedEvent,
                _ => DalleNoWidget.UpdateWidget());
            MessagingCenter.Subscribe<Object>(this, EventBus.WindSpeedUnitChangedEvent,
                _ => DalleNoWidget.UpdateWidget());
            MessagingCenter.Subscribe<Object>(this, EventBus.SpeedUnitChangedEvent,
                _ => DalleNoWidget.UpdateWidget());
            MessagingCenter.Subscribe<Object>(this, EventBus.TrackAddedToWidgetEvent,
                _ => DalleNoWidget.UpdateWidget());

            ((CompositeLogger)Resolver.Resolve<IUserExperienceLogger>()).SwitchToRealLogger();
            // Awaited last, after every service and subscription is in place, because the widget
            // navigation in HandleIntent resolves them.
            await HandleIntent();
        }

        /// <summary>
        /// The null checks let App call this delegate when the toolbar or logo view is not present.
        /// true shows the DalleNo logo image; false shows the menu image.
        /// </summary>
        private void ChangeLogo(bool meteogram)
        {
            var toolbar = base.FindViewById<Toolbar>(Resource.Id.toolbar);
            if (toolbar == null)
            {
                return;
            }
            var logo = toolbar.FindViewById<ImageView>(Resource.Id.HeaderTitle);
            if (logo == null)
            {
                return;
            }

            if (meteogram)
            {
                logo.SetImageResource(Resource.Drawable.DalleNoLogo);
            }
            else
            {
                logo.SetImageResource(Resource.Drawable.Menu);
            }
            
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // The Bundle and PersistableBundle overloads both set the same flag: true when state
            // is saved, false when it is restored, and false again in OnResume.
            App.IsBackgrounded = true;
        }

        protected override void OnRestoreInstanceState(Bundle savedInstanceState)
        {
            base.OnRestoreInstanceState(savedInstanceState);

            App.IsBackgrounded = false;
        }

        public override void OnRestoreInstanceState(Bundle savedInstanceState, PersistableBundle persistentState)
        {
            base.OnRestoreInstanceState(savedInstanceState, persistentState);

            App.IsBackgrounded = false;
        }
        
        public override void OnSaveInstanceState(Bundle outState, PersistableBundle outPersistentState)
        {
            base.OnSaveInstanceState(outState, outPersistentState);
            
            App.IsBackgrounded = true;
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Facebook app-event activation and deactivation are paired with OnResume and OnPause.
            AppEventsLogger.ActivateApp(this);

            App.IsBackgrounded = false;
        }

        protected override void OnPause()
        {
            base.OnPause();

            AppEventsLogger.DeactivateApp(this);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // Results of the in-app purchase flow return here; they are passed to the
            // BillingService instance registered in SetIoC.
            base.OnActivityResult(requestCode, resultCode, data);

            ((BillingService) Resolver.Resolve<IInAppBilling>()).HandleActivityResult(requestCode, resultCode, data);
        }

        private void AssignClickListenerToLogo()
        {
            ImageView logo = FindViewById<Toolbar>(Resource.Id.toolbar).FindViewById<ImageView>(Resource.Id.HeaderTitle);
            // A listener is added only when the logo has none, so an existing listener is not
            // replaced.
            if(!logo.HasOnClickListeners)
            {
                logo.SetOnClickListener(new ResetStateListener());
            }
        }

        private void SetIoC()
        {
            var tic = TinyIoC.TinyIoCContainer.Current;
            // The key pieces and the index array are passed to Security.Unify, and its result is
            // given to BillingService.
            var unifiedKey = Security.Unify(new[] { "YOUR_PLAY_PUBLIC_KEY_PART_1", "YOUR_PLAY_PUBLIC_KEY_PART_2", "YOUR_PLAY_PUBLIC_KEY_PART_3", "YOUR_PLAY_PUBLIC_KEY_PART_4" }, new[] { 0, 1, 2, 3 });
            var settings = new Settings();
            var localize = new Localize(Resources.Configuration.Locale);
            var connectivityHelper = new ConnectivityHelper();
            var entryPopupLoader = new EntryPopupLoader();
            // This one pool instance is registered as IHttpClientPool and also passed straight to
            // NavigationService, so both use the same clients.
            var meteoClientPool = new HttpClientPool();
            tic.Register<IHttpClientPool>(meteoClientPool);
            tic.Register<IPlacesHttpClientPool>(new PlacesClientPool());
            tic.Register<ILocationService>(new LocationService());
            tic.Register<ISettings>(settings);
            tic.Register<IShareService>(new ShareService());
            tic.Register<IHideKeyboardHelper>(new DroidKeyboardHelper());
            tic.Register<IConnectivity>(connectivityHelper);
            tic.Register<ISpinnerService>(new SpinnerService());
            tic.Register<IEntryPopupLoader>(entryPopupLoader);
            tic.Register<IInAppBilling>(new BillingService(this, unifiedKey));
            // NavigationService is wrapped by WithInternetConnectionCheck; both receive the same
            // connectivity helper, popup loader and localizer as the standalone registrations.
            tic.Register<INavigationService>(new WithInternetConnectionCheck(new NavigationService(connectivityHelper, entryPopupLoader, localize, meteoClientPool), connectivityHelper, entryPopupLoader, localize));
            tic.Register<IAdmobInterstitial>(new AdmobInterstitial());
            tic.Register<ILocalize>(localize);
            // The composite starts with a NullLogger and a Logger whose AppEventsLogger is created
            // lazily on first use; OnCreate calls SwitchToRealLogger after the Facebook SDK is
            // initialized.
            tic.Register<IUserExperienceLogger>(new CompositeLogger(new NullLogger(), new Logger(new Lazy<AppEventsLogger>(() => AppEventsLogger.NewLogger(this)))));
            tic.Register<ICurrentScreenLogger>(new ScreenLogger());

            // Resolver.IsSet becomes true only here, after every registration.
            Resolver.SetResolver(new TinyResolver(tic));
        }

        private void SetUserSettings()
        {
            var settings = Resolver.Resolve<ISettings>();
            // The default is the device language's English name, with US and GB locales mapped to
            // the app's own labels; for example de_DE gives "German" and en_GB gives "English
            // (UK)".
            var defaultLanguageSetting = Java.Util.Locale.Default.GetDisplayLanguage(Java.Util.Locale.English);
            if (Java.Util.Locale.Default.Country == "US")
            {
                defaultLanguageSetting = "English (USA)";
            }
            if (Java.Util.Locale.Default.Country == "GB")
            {
                defaultLanguageSetting = "English (UK)";
            }
            // getLanguage receives this default along with the settings, and its result is applied
            // to the localizer and used to choose the default settings.
            var userLanguage = SettingsRepository.getLanguage(settings, defaultLanguageSetting);
            SettingsRepository.setAppLanguage(Resolver.Resolve<ILocalize>(), userLanguage);

            SettingsRepository.defaultSettingsFor(userLanguage);

            ((Localize)Resolver.Resolve<ILocalize>()).updateConfig(this, BaseContext.Resources.Configuration);
        }

        /// <summary>
        /// Localize.updateConfig runs after every configuration change, so a rotation keeps the app
        /// language and does not fall back to the system one.
        /// </summary>
        public override void OnConfigurationChanged(Configuration newConfig) {
            base.OnConfigurationChanged(newConfig);
            ((Localize)Resolver.Resolve<ILocalize>()).updateConfig(this, BaseContext.Resources.Configuration);
        }

        protected override void OnDestroy()
        {
            // These are process-wide events; removing the handlers stops a destroyed activity from
            // still being referenced and called once a new instance adds its own.
            AppDomain.CurrentDomain.UnhandledException -= CurrentDomainOnUnhandledException;
            AndroidEnvironment.UnhandledExceptionRaiser -= AndroidEnvironmentOnUnhandledExceptionRaiser;
            base.OnDestroy();
        }

        /// <summary>
        /// Starts SplashActivity, then ends the whole process with exit code 0, so the process-wide
        /// state built in OnCreate is set up again from scratch, including the resolver.
        /// </summary>
        private void restartActivity()
        {
            Finish();
            StartActivity(typeof(SplashActivity));
            Java.Lang.Runtime.GetRuntime().Exit(0);
        }

        /// <summary>
        /// Marks two kinds of exception as handled: any ArgumentException, and a
        /// NullReferenceException whose stack trace mentions IDialogInterfaceOnDismissListener; all
        /// others are left unhandled.
        /// </summary>
        private void AndroidEnvironmentOnUnhandledExceptionRaiser(object sender, RaiseThrowableEventArgs raiseThrowableEventArgs)
        {
            if (raiseThrowableEventArgs.Exception is ArgumentException) {
                raiseThrowableEventArgs.Handled = true;
            } else if (raiseThrowableEventArgs.Exception is NullReferenceException nex && nex.StackTrace.Contains("IDialogInterfaceOnDismissListener")) {
                raiseThrowableEventArgs.Handled = true;
            }
        }

        private void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs unhandledExceptionEventArgs)
        {
            // An ArgumentException is passed over only when the runtime is not terminating.
            if (unhandledExceptionEventArgs.ExceptionObject is ArgumentException && !unhandledExceptionEventArgs.IsTerminating) {
                return;
            } else if (unhandledExceptionEventArgs.ExceptionObject is NullReferenceException nex && nex.StackTrace.Contains("IDialogInterfaceOnDismissListener")) {
                return;
            }
        }

        /// <summary>
        /// The "Type" extra chooses the branch: "Track" or "Point" open that widget's meteogram
        /// when the saved widget is of the same kind, otherwise nothing happens; any other value,
        /// including a missing extra, only logs AppOpenedFromWidget.
        /// </summary>
        private async Task HandleIntent()
        {
            if (Intent != null)
            {

                var intent = Intent;

                var type = intent.GetStringExtra("Type");

                if (string.Equals("Track", type))
                {

                    var navigation = TinyIoC.TinyIoCContainer.Current.Resolve<INavigationService>();

                    var widgetData = WidgetRepository.getWidgetData(Resolver.Resolve<ISettings>());

                    if (widgetData.IsSome && ((WidgetRepository.WidgetOption.Some)widgetData).Item.IsTrackWidget)
                    {

                        var data = (TrackWidget)((WidgetRepository.WidgetOption.Some)widgetData).Item;

                        // These defaults are passed to getSpeedUnit along with the settings.
                        var unit = SettingsRepository.getSpeedUnit(Resolver.Resolve<ISettings>(), new DefaultSettings("KM/H", "CELSIUS (C)", "MPH"));

                        var appState = new AppState(Resolver.Resolve<ISettings>());

                        // The stored distances are shown in the user's present unit, as the widget shows them.
                        var stored = (Path)data.Item3;
                        // Each distance is converted from the unit saved with the path to the
                        // current AppState unit; for example, a leg saved as 10 in KM/H units is
                        // stored as about 6.2 once the user has chosen MPH.
                        var path = (Path)SharedKernel.RoadPath.NewPath(stored.Item1.Select(triple => Tuple.Create(triple.Item1, triple.Item2, Distance.NewDistance(triple.Item3, stored.Item2).GetValueIn(appState.SpeedUnit))).ToArray(), appState.SpeedUnit);


                        var now = DateTime.Now;


                        // Only points whose time is now or later are kept; for example, at 12:00
                        // the points at 11:00, 13:00 and 14:00 leave the two later ones.
                        var pathWithoutPast = path.Item1.Where(triple => triple.Item2 >= now);

                        // When every point is in the past, the last point is kept with its time
                        // replaced by the date of the last saved weather entry, so pathToSend is
                        // never empty; data.Item2 must hold at least one entry or Last throws.
                        if (pathWithoutPast.Count() <= 0)
                        {
                            var lastWeather = data.Item2.Last();
                            var pair = path.Item1.Last();
                            var newPair = Tuple.Create(pair.Item1, lastWeather.Date.FullDate, pair.Item3);
                            pathWithoutPast = new[] { newPair };
                        }

                        var pathToSend = SharedKernel.RoadPath.NewPath(pathWithoutPast, path.Item2);

                        var spinerCancellationSource = new CancellationTokenSource();

                        var cancelListener = new CancelSpinerListener(spinerCancellationSource);

                        Resolver.Resolve<ISpinnerService>().ShowSpinner(cancelListener);

                        // The full converted path and the trimmed pathToSend are passed
                        // separately. The cancel listener lets the spinner cancel the token that
                        // the navigation receives.
                        await navigation.NavigateToMeteogramViewWithoutBuildingPath(path.Item1, appState, data.Name(), pathToSend, spinerCancellationSource.Token);

                        Resolver.Resolve<ISpinnerService>().HideSpinner();

                        Resolver.Resolve<IUserExperienceLogger>().TrackOpenedFromWidget();
                    }
                }
                else if (string.Equals("Point", type))
                {
                    var navigation = TinyIoC.TinyIoCContainer.Current.Resolve<INavigationService>();

                    var widgetData = WidgetRepository.getWidgetData(Resolver.Resolve<ISettings>());

                    if (widgetData.IsSome && ((WidgetRepository.WidgetOption.Some)widgetData).Item.IsPointWidget)
                    {

                        var data = (PointWidget)((WidgetRepository.WidgetOption.Some)widgetData).Item;

                        var spinerCancellationSource = new CancellationTokenSource();

                        var cancelListener = new CancelSpinerListener(spinerCancellationSource);

                        Resolver.Resolve<ISpinnerService>().ShowSpinner(cancelListener);

                        // The saved widget position becomes the Coordinate for the point
                        // meteogram, with a fresh AppState built from the current settings.
                        await navigation.NavigateToPointMeteogramView(new Coordinate(data.Item1.Position.Latitude, data.Item1.Position.Longitude), new AppState(Resolver.Resolve<ISettings>()), data.Name(), spinerCancellationSource.Token);

                        Resolver.Resolve<ISpinnerService>().HideSpinner();

                        Resolver.Resolve<IUserExperienceLogger>().PointOpenedFromWidget();
                    }
                }
                else
                {
                    Resolver.Resolve<IUserExperienceLogger>().AppOpenedFromWidget();
                }
            }
        }
    }
}
