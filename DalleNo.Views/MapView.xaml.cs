/*
 * Code-behind for the map page. It resolves its services through the XLabs resolver and builds a
 * MapViewModel. On first appearance it wires the view model back to the page as its map controller
 * and binding context. Each appearance checks connectivity, and the purchase check runs once per
 * page instance. Map taps drop one pin and ask the view model for a point forecast, while
 * saved-track taps open a meteogram behind a spinner tied to a cancellation token. Size changes
 * resize the layout layers for landscape or portrait and broadcast the orientation through
 * MessagingCenter.
 */
namespace DalleNo.Views {
	using System;
	using System.Collections.Generic;
	using System.Text;
	using System.Threading.Tasks;
	using System.Windows.Input;
	using DalleNo.ViewModel;
	using static DalleNo.ViewModel.ViewModels;
	using DalleNo.SharedKernel;
	using DalleNo.SharedKernel.Generic;
	using XLabs.Ioc;
	using Xamarin.Forms;
	using Xamarin.Forms.Maps;
	using DalleNo.Subscriptions;
	using DalleNo.Views.Controls;

	public partial class MapView: CustomMasterDetailPage, IMapController {
		private IConnectivity connectivityHelper;
		/// <summary>
		/// Set right after the purchase check is started, so later appearances of the same page
		/// skip it.
		/// </summary>
		private bool PurchasesChecked = false;

		private readonly ISettings settings;
		private readonly MapViewModel viewModel;
		private readonly ILocalize localizer;
		private readonly IEntryPopupLoader popupService;
		private readonly IUserExperienceLogger userExperienceLogger;
		private readonly ICurrentScreenLogger currentScreenLogger;

		public MapView() {
			this.connectivityHelper = Resolver.Resolve<IConnectivity>();
			this.settings = Resolver.Resolve<ISettings>();
			this.localizer = Resolver.Resolve<ILocalize>();
			this.popupService = Resolver.Resolve<IEntryPopupLoader>();
			this.userExperienceLogger = Resolver.Resolve<IUserExperienceLogger>();
			this.currentScreenLogger = Resolver.Resolve<ICurrentScreenLogger>();
			this.InitializeComponent();
			if (Device.RuntimePlatform.Equals(Device.iOS, StringComparison.OrdinalIgnoreCase)) {
				this.Icon = "menu.png";
				this.Master.Icon = "menu.png";
			}
			// The view model exists from construction, but BindingContext stays unset until the
			// first OnAppearing, so code that reads BindingContext before then sees null.
			viewModel = new MapViewModel(settings, userExperienceLogger);
		}

		/// <summary>
		/// Recentres the map while keeping its current zoom radius; it does nothing when the
		/// coordinate, the map or its visible region is null.
		/// </summary>
		public void ShowLocation(Coordinate value) {
			if (value != null && MyMap != null && MyMap.VisibleRegion != null) {
				MyMap.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(value.Latitude, value.Longitude), MyMap.VisibleRegion.Radius));
			}
		}

		public void ShowLocation(Tuple<Coordinate, double> tuple) {
			// Turns a zoom level into degrees as 360 / 2^zoom. For example, zoom 10 gives 360 /
			// 1024 ≈ 0.35 degrees, used for both the latitude and longitude span. Math.Pow returns
			// a double, so the division is not integer division.
			double span = 360 / (Math.Pow(2, tuple.Item2));
			var pin = new Pin { Type = PinType.Place, Position = new Position(tuple.Item1.Latitude, tuple.Item1.Longitude), Label = "ac" };
			// Assigning Point replaces whatever single pin was shown before.
			MyMap.Point = pin;
			MyMap.MoveToRegion(new MapSpan(new Position(tuple.Item1.Latitude, tuple.Item1.Longitude), span, span));
		}

		protected override void OnDisappearing() {
			// Asks subscribers to save the map centre before the page goes away.
			Xamarin.Forms.MessagingCenter.Send<SaveMapCenterMessage>(new SaveMapCenterMessage(), "SaveMapCenter");
			base.OnDisappearing();
		}

		private bool initialized = false;

		protected override async void OnAppearing() {
			base.OnAppearing();
			currentScreenLogger.MapViewScreen();
			App.ChangeLogo(false);

			// The one-time wiring gives the view model its command, controller and navigation
			// service, and preloads views, before the page becomes its binding context.
			if (!initialized) {
				this.viewModel.ShowMyLocationCommand = new Command(ShowUserLocation);
				this.viewModel.MapController = this;
				this.viewModel.NavigationService = Resolver.Resolve<INavigationService>();
				this.viewModel.PreloadViews();
				this.BindingContext = viewModel;

				initialized = true;
				nameEntry.Unfocus();
			}
			// Checked on every appearance, so gestures are enabled again once the device is back
			// online.
			if (!this.connectivityHelper.IsOnline()) {
				this.viewModel.IsGestureEnabled = false;
				await popupService.DisplayAlertAsync(localizer.GetString("NoInternetConnectionHeader"), localizer.GetString("NoInternetConnectionBody"));
			} else {
				this.viewModel.IsGestureEnabled = true;

			}
			if (!PurchasesChecked) {
				var ispremium = DalleNo.ViewModel.SettingsRepository.getPremium();
				// The first callback handles the premium case and sends "Purchased" on the main
				// thread. The second stores "false" as the premium setting.
				Evaluation.checkPurchases(Resolver.Resolve<IInAppBilling>(), ispremium,
				() => {
					userExperienceLogger.PremiumAppOpened();
					Xamarin.Forms.Device.BeginInvokeOnMainThread(() => {
						Xamarin.Forms.MessagingCenter.Send<SubscriptionPurchasedMessage>(new SubscriptionPurchasedMessage(), "Purchased");
					});
				},
				() => {
					DalleNo.ViewModel.SettingsRepository.savePremium.Invoke("false");
				});
				PurchasesChecked = true;
			}
		}

		double width;
		double height;
		protected override void OnSizeAllocated(double width, double height) {
			base.OnSizeAllocated(width, height);
			// OnSizeAllocated can fire repeatedly with the same size, so the layout is rebuilt and
			// orientation messages are sent only when width or height actually changes; both
			// fields start at 0.
			if (width != this.width || height != this.height) {
				this.width = width;
				this.height = height;

				// May be null before the first OnAppearing sets the binding context, hence the
				// null checks below.
				var viewModel = (MapViewModel)this.BindingContext;

				// In landscape the top sliding strip takes 0.08 of the height and the map layers
				// 0.92. In portrait the split is 0.05 and 0.95. Each pair sums to 1, with the map
				// layers placed at y = 1.
				if (width > height) {
					AbsoluteLayout.SetLayoutBounds(slidingGrid, new Rectangle(0, 0, 1, 0.08));
					AbsoluteLayout.SetLayoutBounds(mapGrid, new Rectangle(0, 1, 1, 0.92));
					AbsoluteLayout.SetLayoutBounds(drawableBoxView, new Rectangle(0, 1, 1, 0.92));
					AbsoluteLayout.SetLayoutBounds(contentPresenter, new Rectangle(0, 1, 1, 0.92));
					Xamarin.Forms.MessagingCenter.Send<LandscapeMessage>(new LandscapeMessage(), "Landscape");
					if (viewModel != null) {
						viewModel.Landscape = true;
					}
				} else {
					AbsoluteLayout.SetLayoutBounds(slidingGrid, new Rectangle(0, 0, 1, 0.05));
					AbsoluteLayout.SetLayoutBounds(mapGrid, new Rectangle(0, 1, 1, 0.95));
					AbsoluteLayout.SetLayoutBounds(drawableBoxView, new Rectangle(0, 1, 1, 0.95));
					AbsoluteLayout.SetLayoutBounds(contentPresenter, new Rectangle(0, 1, 1, 0.95));
					Xamarin.Forms.MessagingCenter.Send<PortraitMessage>(new PortraitMessage(), "Portrait");
					if (viewModel != null) {
						viewModel.Landscape = false;
					}
				}
				App.AssignHomeBack();
			}
		}

		protected override bool OnBackButtonPressed() {
			var viewModel = (MapViewModel)this.BindingContext;
			// While content is shown, Back hides it and returns true to consume the press instead
			// of leaving the page.
			if (viewModel.DalleNoContent == null) 
				return base.OnBackButtonPressed();
			else {
				UITransition.hideContent();
				return true;
			}
		}

		async void ShowUserLocation() {
			userExperienceLogger.UserLocationUsed();
			this.viewModel.ShowHereYouAreLabel();
			// The delay is not awaited, so the label is hidden about three seconds later,
			// independently of the location lookup.
			Task.Delay(3000).ContinueWith(_ => {
				this.viewModel.HideHereYouAreLabel();
			});

			var locationService = Resolver.Resolve<ILocationService>();
			locationService.Start();
			if (locationService.IsAvailable()) {
				var position = await locationService.GetPosition();
				// A position of exactly (0, 0) is treated as having no fix. The code then tries a
				// position with updates, and if that is also (0, 0), it falls back to the
				// service's stored Location. Only that last value is null-checked.
				if (position.Latitude == 0 && position.Longitude == 0) {
					var pos = await locationService.GetPositionWithUpdates();
					if (pos.Latitude == 0 && pos.Longitude == 0) 
						pos = locationService.Location;
					if (pos != null)
						ShowLocation(pos);
				} else
					this.ShowLocation(position);
			} else
				this.popupService.DisplayAlert(localizer.GetString("LocationHeader"), localizer.GetString("LocationBody"));
			// Stopped on every path, after either showing a location or showing the alert.
			locationService.Stop();
		}

		async void OnMapTapped(object sender, TapEventArgs args) {
			var vm = (MapViewModel)this.BindingContext;
			// Taps are ignored while drawing is allowed or while content is displayed. Otherwise
			// the old pin is cleared, the new one placed, and after a 50 ms pause the forecast
			// runs for the tapped position.
			if (!vm.AllowDrawing && vm.DalleNoContent == null) {
				var pin = new Pin() { Type = PinType.Place, Position = args.Position, Label = "" };
				ClearPins();
				MyMap.Point = pin;
				await Task.Delay(50);
				vm.CurrentPosition = new Coordinate(args.Position.Latitude, args.Position.Longitude);
				vm.ShowPointForecastCommand.Execute(null);
			}
		}

		async void OnTrackTapped(object sender, EventArgs e) {
			var track = (Track)sender;
			var vm = (MapViewModel)BindingContext;
			userExperienceLogger.SavedTrackOpened();
			vm.Settings.IsMenuOpen = false;
			var cts = new System.Threading.CancellationTokenSource();
			CancelSpinerListener listener = new CancelSpinerListener(cts);
			Resolver.Resolve<ISpinnerService>().ShowSpinner(listener);

			// A road track navigates with a copy of the app state carrying the track's speed. A
			// point track passes the live AppState unchanged.
			if (track.IsRoadTrack) {
				var roadTrack = (Track.RoadTrack)track;
				var appState = CopyAppState(vm.Settings.AppState, vm.Settings.Settings, roadTrack.Item.Speed);
				await vm.NavigationService.NavigateToMeteogramView(new List<Coordinate>(roadTrack.Item.Points), appState, roadTrack.Item.name, cts.Token);
			} else {
				var pointTrack = (Track.PointTrack)track;
				await vm.NavigationService.NavigateToPointMeteogramView(new Coordinate(pointTrack.Item.Position.Latitude, pointTrack.Item.Position.Longitude), vm.Settings.AppState, pointTrack.Item.name, cts.Token);
			}
			// Reached only after the navigation task completes.
			Resolver.Resolve<ISpinnerService>().HideSpinner();
		}

		public void ClearPins() {
			if (MyMap != null)
				MyMap.Point = null;
		}

		/// <summary>
		/// Forwards reads to the wrapped settings and silently drops writes, so an AppState built
		/// on it cannot save changes through this object.
		/// </summary>
		private class ReadOnlySettings: ISettings {
			private ISettings settings;
			public ReadOnlySettings(ISettings settings) {
				this.settings = settings;
			}
			public string GetStringValue(string key) {
				return settings.GetStringValue(key);
			}
			public void SaveStringValue(string key, string value) {
			}
		}

		/// <summary>
		/// Copies the listed display and unit fields into a new AppState backed by read-only
		/// settings, and replaces CurrentSpeed with the given speed.
		/// </summary>
		private static AppState CopyAppState(AppState appState, ISettings settings, double currentSpeed) {
			return new AppState(new ReadOnlySettings(settings)) {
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
		}
	}
}
