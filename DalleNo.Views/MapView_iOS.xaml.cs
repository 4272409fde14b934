/*
 * Code-behind for the main map page. The constructor resolves services from the XLabs container
 * and builds a MapViewModel. On first appearance the page wires itself into that view model as its
 * map controller and makes it the BindingContext. Map taps drop a single pin and request a point
 * forecast, while track taps open a meteogram view behind a spinner. Each appearance checks
 * connectivity to switch gestures on or off, and size changes broadcast Landscape or Portrait
 * messages.
 */
using System;
using System.Threading.Tasks;
using DalleNo.Subscriptions;
using Microsoft.FSharp.Core;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using FSharpCoordinate = DalleNo.SharedKernel.Coordinate;
using FSharpLanguage = DalleNo.SharedKernel.Language;
using FSharpTrack = DalleNo.SharedKernel.Track;

namespace DalleNo.Views {
    public partial class MapView_iOS : DalleNo.Views.Controls.CustomMasterDetailPage, DalleNo.ViewModel.IMapController {

        /// <summary>
        /// Set once the first purchase check has been started, so billing is queried once per page
        /// instance rather than on every OnAppearing.
        /// </summary>
        bool PurchasesChecked;

        readonly DalleNo.ViewModel.IConnectivity connectivityHelper;
        readonly DalleNo.SharedKernel.Generic.ISettings settings;
        readonly DalleNo.ViewModel.ViewModels.MapViewModel viewModel;
        readonly DalleNo.SharedKernel.Generic.ILocalize localize;
        readonly DalleNo.ViewModel.IEntryPopupLoader entryPopupLoader;
        readonly DalleNo.ViewModel.IUserExperienceLogger userExperienceLogger;
        readonly DalleNo.ViewModel.ICurrentScreenLogger currentScreenLogger;

        /// <summary>
        /// Last size seen by OnSizeAllocated, so the orientation messages go out only when the size
        /// actually changes.
        /// </summary>
        double width;
        double height;
        /// <summary>
        /// Guards the one-time view model wiring in OnAppearing.
        /// </summary>
        bool initialized;

        public MapView_iOS () {

            if (string.Equals (Device.RuntimePlatform, Device.iOS, StringComparison.OrdinalIgnoreCase)) {
                Icon = "menu.png";
            }

            connectivityHelper = XLabs.Ioc.Resolver.Resolve<DalleNo.ViewModel.IConnectivity>();
            settings = XLabs.Ioc.Resolver.Resolve<DalleNo.SharedKernel.Generic.ISettings>();
            localize = XLabs.Ioc.Resolver.Resolve<DalleNo.SharedKernel.Generic.ILocalize>();
            entryPopupLoader = XLabs.Ioc.Resolver.Resolve<DalleNo.ViewModel.IEntryPopupLoader>();
            userExperienceLogger = XLabs.Ioc.Resolver.Resolve<DalleNo.ViewModel.IUserExperienceLogger>();
            currentScreenLogger = XLabs.Ioc.Resolver.Resolve<DalleNo.ViewModel.ICurrentScreenLogger>();

            InitializeComponent();

            // Master.Icon is set here, after InitializeComponent has built the page from XAML.
            if (string.Equals (Device.RuntimePlatform, Device.iOS, StringComparison.OrdinalIgnoreCase)) {
                    Icon = "menu.png";
                    Master.Icon = "menu.png";
            }

            // The view model is created now but becomes BindingContext only in OnAppearing. Until
            // then BindingContext is null: OnSizeAllocated and ChangeAppLanguage check for that,
            // while the tap and back-button handlers assume the page has already appeared.
            viewModel = new DalleNo.ViewModel.ViewModels.MapViewModel (settings, userExperienceLogger);

            // On a language change the stored language is read back and applied as the app
            // language before the page's labels are rebuilt from the localized strings.
            MessagingCenter.Subscribe<object>(this, DalleNo.ViewModel.EventBus.LanguageChangedEvent, (_) =>  {
                
                FSharpLanguage language = DalleNo.ViewModel.SettingsRepository.getLanguage.Invoke("");
                DalleNo.ViewModel.SettingsRepository.setAppLanguage.Invoke(language);
                ChangeAppLanguage();
            });
                
        }
		/// <summary>
		/// Recenters the map without changing the zoom. It reuses the visible region's radius, or
		/// the radius of the last MoveToRegion when no visible region has been reported yet. It
		/// does nothing until the map has been moved to some region at least once.
		/// </summary>
		public void ShowLocation(FSharpCoordinate value)
        {
            if (value != null && MyMap != null && MyMap.LastMoveToRegion != null)
            {
                var distance = (MyMap.VisibleRegion == null) ? MyMap.LastMoveToRegion.Radius : MyMap.VisibleRegion.Radius;
                MyMap.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(value.Latitude, value.Longitude), distance));
            }
        }

        public void ShowLocation(Tuple<FSharpCoordinate, double> tuple)
        {
            if (tuple != null && MyMap != null)
            {
                // Converts a zoom level to a span in degrees as 360 / 2^zoom. For example, zoom 10
                // gives 360/1024 ≈ 0.35 degrees, and zoom 0 gives the full 360. The same span is
                // used for latitude and longitude.
                double span = 360 / Math.Pow(2, tuple.Item2);

                var pin = new Pin
                {
                    Type = PinType.Place,
                    Position = new Position(tuple.Item1.Latitude, tuple.Item1.Longitude),
                    Label = "ac"
                };

                // Point holds a single pin, so assigning it replaces any earlier pin.
                MyMap.Point = pin;
                MyMap.MoveToRegion(new MapSpan(new Position(tuple.Item1.Latitude, tuple.Item1.Longitude), span, span));
            }
        }

        protected override void OnDisappearing()
        {
            // Map movement is turned off while hidden and switched back on near the end of
            // OnAppearing.
            MyMap.Move = false;

            MessagingCenter.Send<SaveMapCenterMessage>(new SaveMapCenterMessage(), "SaveMapCenter");

            base.OnDisappearing();
        }

		/// <summary>
		/// Because this is async void, everything after the offline alert's await, including
		/// re-enabling map movement and the purchase check, runs only once that alert task
		/// completes.
		/// </summary>
		protected async override void OnAppearing ()
        {
            base.OnAppearing();
            currentScreenLogger.MapViewScreen();
            NavigationPage.SetBackButtonTitle(this, "DalleNo");

            App.ChangeLogo.Invoke(false);

            // The command and the MapController back-reference are set before the view model
            // becomes BindingContext, so bindings find them in place.
            if (!initialized) {
                viewModel.ShowMyLocationCommand = new Command(ShowUserLocation);
                viewModel.MapController = this;
                viewModel.NavigationService = XLabs.Ioc.Resolver.Resolve<DalleNo.ViewModel.INavigationService>();
                viewModel.PreloadViews_iOS(FSharpOption<DalleNo.ViewModel.SearchDialog>.Some(new DalleNo.Views.Controls.ShowSearchDialog_iOS()));
                viewModel.InvalideTextResources ();

                BindingContext = viewModel;
                initialized = true;

                nameEntry.Unfocus();
            }

            // Gestures follow connectivity on every appearance, not just the first.
            if (!connectivityHelper.IsOnline())
            {
                viewModel.IsGestureEnabled = false;
                await entryPopupLoader.DisplayAlertAsync(localize.GetString("NoInternetConnectionHeader"), localize.GetString("NoInternetConnectionBody"));
            }
            else
            {
                viewModel.IsGestureEnabled = true;
            }
            MyMap.Move = true;

            if (!PurchasesChecked) {
                // The stored premium flag is passed in, and the two callbacks handle the
                // transitions. Moving to premium logs the event and posts a Purchased message on
                // the main thread. Moving to normal stores "false" as the premium setting.
                FSharpOption<bool> premium = DalleNo.ViewModel.SettingsRepository.getPremium();
                DalleNo.Subscriptions.Evaluation.checkPurchases (
                    XLabs.Ioc.Resolver.Resolve<DalleNo.Subscriptions.IInAppBilling>(),
                    premium, 
                    transitionToPremium: () => {
                        userExperienceLogger.PremiumAppOpened();
                        Device.BeginInvokeOnMainThread (() => { MessagingCenter.Send (new SubscriptionPurchasedMessage (), "Purchased");});
                    }, 
                    transitionToNormal: () => {
                        DalleNo.ViewModel.SettingsRepository.savePremium.Invoke ("false");
                    });
                // Set right after checkPurchases returns, whatever its callbacks later do.
                PurchasesChecked = true;
            }
        }

		protected override void OnSizeAllocated (double width, double height)
		{
			base.OnSizeAllocated (width, height);

			// Example: an allocation of 768x1024 sends Portrait, and rotating to 1024x768 makes
			// width > height and sends Landscape. A square size counts as portrait.
			if (width != this.width || height != this.height) {
				this.width = width;
				this.height = height;
                DalleNo.ViewModel.ViewModels.MapViewModel vm = (DalleNo.ViewModel.ViewModels.MapViewModel)BindingContext;
                if (width > height) {
                    MessagingCenter.Send (new DalleNo.ViewModel.LandscapeMessage (), "Landscape");
                    if (vm != null) vm.Landscape = true;
                    
                    App.AssignHomeBack();
                    
                } else {
                    MessagingCenter.Send (new DalleNo.ViewModel.PortraitMessage (), "Portrait");
                    if (vm != null) vm.Landscape = false;
                    App.AssignHomeBack();
                }
			}
		}

        protected override bool OnBackButtonPressed () {
            var vm = (DalleNo.ViewModel.ViewModels.MapViewModel)BindingContext;
            // While content is shown, Back hides it and returns true to consume the press.
            // Otherwise the default back handling applies.
            if (vm.DalleNoContent == null) {
                return base.OnBackButtonPressed ();
            } else {
                DalleNo.ViewModel.UITransition.hideContent ();
                return true;
            }
        }

		async void ShowUserLocation ()
		{
		    userExperienceLogger.UserLocationUsed();

		    viewModel.ShowHereYouAreLabel ();
			// Not awaited, so the location lookup starts immediately and the label is hidden about
			// 3 seconds later.
			Task.Delay (3000).ContinueWith (_ => viewModel.HideHereYouAreLabel ());

			var locationService = XLabs.Ioc.Resolver.Resolve<DalleNo.ViewModel.ILocationService>();
			locationService.Start ();
			if (locationService.IsAvailable ()) {
				FSharpCoordinate pos = await locationService.GetPosition ();

				// A (0,0) position is treated as no fix. The code then tries a position with
				// updates and, if that is also (0,0), falls back to the service's last Location,
				// showing it only when it is non-null.
				if (pos.Latitude == 0 && pos.Longitude == 0) {

					FSharpCoordinate currentPosition = await locationService.GetPositionWithUpdates();

					if (currentPosition.Latitude == 0 && currentPosition.Longitude == 0) {
						currentPosition = locationService.Location;
					}

					if (currentPosition != null) {
						ShowLocation(currentPosition);
					}

				} else {
					ShowLocation (pos);
				}
			} else {
				entryPopupLoader.DisplayAlert (localize.GetString("LocationHeader"), localize.GetString("LocationBody"));
			}
			// The location service is stopped on both the available and the unavailable path.
			locationService.Stop ();
		}

		async void OnMapTapped (object sender, DalleNo.Views.Controls.TapEventArgs args)
		{
			var vm = (DalleNo.ViewModel.ViewModels.MapViewModel)BindingContext;

				// A tap places a pin only when drawing is off and no content panel is open.
				if (!vm.AllowDrawing && vm.DalleNoContent == null) {

					var pin = new Pin {
						Type = PinType.Place,
						Position = args.Position,
						Label = ""
					};

					ClearPins ();
					MyMap.Point = pin;

					await Task.Delay (50);

					// The tapped coordinate is stored before the command runs, because the
					// forecast command reads CurrentPosition.
					vm.CurrentPosition = new FSharpCoordinate (args.Position.Latitude, args.Position.Longitude);
					vm.ShowPointForecastCommand.Execute (null);
				}
		}

		async void OnTrackTapped(object sender, EventArgs e)
		{
		    userExperienceLogger.SavedTrackOpened();

		    // The event sender is the tapped track itself.
		    var track = (FSharpTrack)sender;

			var vm = (DalleNo.ViewModel.ViewModels.MapViewModel)BindingContext;
			vm.Settings.IsMenuOpen = false;

			// The same token source goes to the spinner listener and to the navigation call.
			var cts = new System.Threading.CancellationTokenSource();
			var listener = new CancelSpinerListener(cts);

			XLabs.Ioc.Resolver.Resolve<DalleNo.ViewModel.ISpinnerService>().ShowSpinner(listener);

			if (track.IsRoadTrack) {
				var t = (FSharpTrack.RoadTrack)track;

				// Road tracks get a copied AppState that carries the track's speed, while point
				// tracks reuse the live AppState unchanged.
				var appState = CopyAppState (vm.Settings.AppState, vm.Settings.Settings, t.Item.Speed);

				await vm.NavigationService.NavigateToMeteogramView (new System.Collections.Generic.List<FSharpCoordinate>(t.Item.Points), appState, t.Item.name, cts.Token);
                } else {
				var t = (FSharpTrack.PointTrack)track;
                await vm.NavigationService.NavigateToPointMeteogramView (new FSharpCoordinate( t.Item.Position.Latitude, t.Item.Position.Longitude), vm.Settings.AppState, t.Item.name, cts.Token);
            }
			// The spinner is hidden only after the navigation await completes.
			XLabs.Ioc.Resolver.Resolve<DalleNo.ViewModel.ISpinnerService>().HideSpinner();
		}

        /// <summary>
        /// Passes reads through to the wrapped settings and discards every write, so an AppState
        /// built on it cannot persist changes through its settings.
        /// </summary>
        class ReadOnlySettings : DalleNo.SharedKernel.Generic.ISettings {
            private readonly DalleNo.SharedKernel.Generic.ISettings settings;

            public ReadOnlySettings (DalleNo.SharedKernel.Generic.ISettings settings) {
                this.settings = settings;
            }

            public string GetStringValue (string key) { return settings.GetStringValue(key);  }

            public void SaveStringValue(string key, string value) { }
        }

        /// <summary>
        /// Copies the listed display fields into a new AppState backed by ReadOnlySettings,
        /// replacing CurrentSpeed with the given track speed.
        /// </summary>
        static DalleNo.ViewModel.AppState CopyAppState(DalleNo.ViewModel.AppState appState, DalleNo.SharedKernel.Generic.ISettings settings, double currentSpeed)
        {
            var copiedAppState = new DalleNo.ViewModel.AppState(new ReadOnlySettings(settings)) {
                Name = appState.Name,
                Notify = appState.Notify,
                Premium = appState.Premium,
                SpeedUnit = appState.SpeedUnit,
                TempUnit = appState.TempUnit,
                TrackMode = appState.TrackMode,
                TrackModeIcon = appState.TrackModeIcon,
                WindSpeedUnit = appState.WindSpeedUnit,
                CurrentSpeed = currentSpeed
            };
            return copiedAppState;
        }

        public void ClearPins()
		{
			if (MyMap != null) {
				// Clearing Point removes the single pin the map holds.
				MyMap.Point = null;
			}
		}

        private void ChangeAppLanguage()
        {
            var localize = XLabs.Ioc.Resolver.Resolve<DalleNo.SharedKernel.Generic.ILocalize>();

            showInstructionBtn.Text = localize.GetString("ShowInstruction");
            turnOffAds.Text = localize.GetString("Subscribe");
            settingsLabel.Text = localize.GetString("Settings");
            languageLabel.Text = localize.GetString("Language");
            speedUnitLabel.Text = localize.GetString("SpeedUnit");
            temperatureUnitLabel.Text = localize.GetString("TemperatureUnit");
            savedTracksLabel.Text = localize.GetString("SavedTracks");
            nameLabel.Text = localize.GetString("NameLabel");
            windSpeedUnitLabel.Text = localize.GetString("WindSpeedUnitText");
            restoreProducts.Text = localize.GetString("RestoreProducts");
            privacyPolicy.Text = localize.GetString("PrivacyPolicy");


            // Of the pickers, only the temperature unit selection is cleared here.
            temperatureUnitPicker.SelectedItem = null;

            DalleNo.ViewModel.ViewModels.MapViewModel vm = (DalleNo.ViewModel.ViewModels.MapViewModel)BindingContext;
            if (vm != null)
            {
                // Lets the view model refresh its own localized text resources as well.
                vm.InvalideTextResources();
            }

            languagePicker.Unfocus();
        }
    }
}
