/*
 * Sets up the app's root navigation page with a platform-specific map view and handles lifecycle
 * events. On sleep, the map view model at the root of the stack drops its subscriptions and a
 * SaveMapCenter message is broadcast. On resume, the subscriptions are restored. A persisted
 * reason string then decides whether to reopen a track meteogram or show a too-short or too-long
 * alert, after which the stored reason is set to an empty string. OnStart writes that empty string
 * too.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DalleNo.ViewModel;
using static DalleNo.ViewModel.ViewModels;
using DalleNo.Meteogram.UI;
using DalleNo.SharedKernel;
using DalleNo.SharedKernel.Generic;
using Microsoft.FSharp.Core;
using XLabs.Ioc;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;

[assembly: Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]

namespace DalleNo.Views
{
    public class App : Application
    {
        public static bool IsBackgrounded { get; set; }

        /// <summary>
        /// These hooks start as no-ops, so they can be invoked safely before anything assigns real
        /// handlers.
        /// </summary>
        public static Action<bool> ChangeLogo = _ => { };
        public static Action AssignHomeBack = () => { };

        public App()
        {
            // iOS gets MapView_iOS as its root; every other platform falls through to MapView.
            // Both roots get the same bar colour and the same pop handler.
            if (string.Equals(Device.RuntimePlatform, Device.iOS, StringComparison.OrdinalIgnoreCase))
            {
                var np = new NavigationPage(new MapView_iOS());
                np.BarBackgroundColor = Color.FromHex("#b2ebf2");
                base.MainPage = np;
                np.Popped += Np_Popped;
                return;
            }

            var npAndroid = new NavigationPage(new MapView());
            npAndroid.BarBackgroundColor = Color.FromHex("#b2ebf2");
            base.MainPage = npAndroid;
            npAndroid.Popped += Np_Popped;
        }

        private void Np_Popped(object sender, NavigationEventArgs e)
        {
            // A stack count of one means only the root map page remains, so ChangeLogo is called
            // with false.
            if (((NavigationPage)base.MainPage).Navigation.NavigationStack.Count == 1)
                ChangeLogo(false);
        }

        protected override void OnStart()
        {
            MeteogramStateRepository.saveType(string.Empty);
        }

        protected override void OnSleep()
        {
            // Only the root page's view model is checked; if it is not a MapViewModel, the as-cast
            // yields null and the unsubscribe is skipped.
            var mapVM = ((NavigationPage)Application.Current.MainPage).Navigation.NavigationStack.First().BindingContext as MapViewModel;
            if (mapVM != null)
                mapVM.Unsubscribe();
            MessagingCenter.Send(new SaveMapCenterMessage(), "SaveMapCenter");
        }

        protected override async void OnResume()
        {
            var np = (NavigationPage)Application.Current.MainPage;
            if (np.Navigation != null && np.Navigation.NavigationStack.Count > 0)
            {
                var mapVM = np.Navigation.NavigationStack.First().BindingContext as MapViewModel;
                if (mapVM != null)
                    mapVM.Subscribe();
            }

            var reason = MeteogramStateRepository.getType();
            // With no stored reason, resume ends here after resubscribing, and the stored value is
            // left untouched.
            if (!FSharpOption<string>.get_IsSome(reason))
                return;

            // the delay is necessary to let the spinner kill itself
            await Task.Delay(10);

            var localize = Resolver.Resolve<ILocalize>();
            var entryPopupLoader = Resolver.Resolve<IEntryPopupLoader>();

            // Meteogram is matched ignoring case, while TooShort and TooLong below use an ordinal,
            // case-sensitive comparison.
            if (string.Equals(reason.Value, "Meteogram", StringComparison.OrdinalIgnoreCase))
            {
                var meteogramOpt = MeteogramStateRepository.getMeteogramFromPersistence(Resolver.Resolve<ISettings>());
                var coordsOpt = MeteogramStateRepository.getMeteogramPointsFromPersistence();
                var name = SettingsRepository.getName();
                // The DefaultSettings values are handed to the speed-unit getter, which is the
                // only place this call supplies them.
                var speed = SettingsRepository.getSpeedUnit.Invoke(new DefaultSettings("KM/H", "CELSIUS (C)", "KM/H"));
                var path = MeteogramStateRepository.getMeteogramPathFromPersistence();

                // Navigation happens only when the stored meteogram, its points and its path are
                // all present. Otherwise this branch does nothing, but the reason is still cleared
                // below.
                if (FSharpOption<System.Collections.Generic.List<WeatherEntryForUI>>.get_IsSome(meteogramOpt)
                    && FSharpOption<System.Collections.Generic.List<Coordinate>>.get_IsSome(coordsOpt)
                    && FSharpOption<System.Collections.Generic.IEnumerable<Tuple<Coordinate, DateTime, double>>>.get_IsSome(path))
                {
                    var appState = new AppState(Resolver.Resolve<ISettings>());
                    // The path is rebuilt with the current speed unit. The stored name is passed
                    // as Some, and the last argument is None.
                    var pm = new DalleNo.ViewModel.MeteogramViewModel.TrackMeteogramViewModel(
                        RoadPath.NewPath(path.Value, speed),
                        meteogramOpt.Value,
                        coordsOpt.Value,
                        appState,
                        FSharpOption<string>.Some(name),
                        FSharpOption<System.Collections.Generic.IEnumerable<Coordinate>>.None);
                    await Resolver.Resolve<INavigationService>().NavigateToMeteogramViewWithVM(pm);
                }
            }
            else if (string.Equals(reason.Value, "TooShort"))
                entryPopupLoader.DisplayAlert(localize.GetString("TooShortHeader"), localize.GetString("TooShortBody"));
            else if (string.Equals(reason.Value, "TooLong"))
                entryPopupLoader.DisplayAlert(localize.GetString("TooLongHeader"), localize.GetString("TooLongBody"));

            // Resetting to an empty string means a later resume cannot match Meteogram, TooShort
            // or TooLong again.
            MeteogramStateRepository.saveType(string.Empty);
        }
    }
}
