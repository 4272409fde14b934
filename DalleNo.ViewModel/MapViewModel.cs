/*
 * Runs the map screen: the thumb buttons switch track drawing on and off, dialogs appear in a
 * single content slot, and a drawn route or a chosen point becomes a meteogram navigation. Most
 * changes of state arrive as UITransition.ContentTransition messages on MessagingCenter, which the
 * handler in subscribe dispatches by tag. That handler, and the module helpers ResetMapView and
 * ResetDrawingState, put the map back to idle after a navigation has started. Navigation runs as
 * F# async workflows started without waiting, under a spinner whose cancel button cancels the
 * token handed to the navigation call. The map controller, erase listener, navigation service and
 * coordinate converter are assigned through properties and must be set before the flows that use
 * them.
 */
namespace DalleNo.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Input;

    using global::Microsoft.FSharp.Collections;
    using global::Microsoft.FSharp.Control;
    using global::Microsoft.FSharp.Core;
    
    using DalleNo.SharedKernel;
    using DalleNo.SharedKernel.Generic;
    using DalleNo.ViewModel.Dialogs;

    using Xamarin.Forms;

    using Point = Xamarin.Forms.Point;
    
    using XLabs.Ioc;

    /// <summary>
    /// Module-level helpers and types shared by the map view model; the Unit parameters carry no
    /// data and callers pass null for them.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Module)]
    public static class ViewModels
    {
        /// <summary>
        /// Puts the map back to its idle look by emptying the content slot and restoring the
        /// default prompt on the sliding label; the drawing state is left alone.
        /// </summary>
        internal static void ResetMapView(MapViewModel viewModel, Unit unitVar0)
        {
            // Setting null also clears IsDalleNoContentVisible through the setter.
            viewModel.self.Value.DalleNoContent = null;
            viewModel.changeSlidingLabel(viewModel.getResource("FingerOnMap"));
        }

        /// <summary>
        /// Leaves track-drawing mode and erases whatever was drawn; EraseDrawingListener must be
        /// assigned before this runs.
        /// </summary>
        internal static void ResetDrawingState(MapViewModel viewModel, Unit unitVar0)
        {
            viewModel.self.Value.ShowDrawingArea = false;
            // Going through the thumb setters, not the fields, also hides the drawing area, turns
            // AllowDrawing off and makes the opposite thumb visible again, so both thumbs show
            // afterwards.
            viewModel.self.Value.LeftThumbPressed = false;
            viewModel.self.Value.RightThumbPressed = false;
            // AllowDrawing false has already cleared this; the plain setter raises nothing, so the
            // change is announced on the next line.
            viewModel.self.Value.MapScrollDisabled = false;
            viewModel.self.Value.EraseDrawingListener.Erase();
            viewModel.raisePropertyChanged("MapScrollDisabled");
        }

        /// <summary>
        /// Re-broadcasts a forecast transition and then shows the matching interstitial, using the
        /// caller's token source for cancellation.
        /// </summary>
        internal static void DisplayTransitionAd(
            MapViewModel viewModel,
            UITransition.ContentTransition furtherTransition,
            CancellationTokenSource ct)
        {
            // MessagingCenter calls subscribers during Send, so this view model's own handler
            // starts the meteogram navigation before the ad is requested.
            MessagingCenter.Send<UITransition.ContentTransition>(furtherTransition, string.Empty);

            Task adTask;
            // Only the two forecast tags have an ad; any other tag throws MatchFailureException.
            switch (furtherTransition.Tag)
            {
                case UITransition.ContentTransition.Tags.ShowForecast:
                    adTask = viewModel.adService.DisplayTrackMeteogramAd(ct.Token);
                    break;
                case UITransition.ContentTransition.Tags.ShowPointForecast:
                    adTask = viewModel.adService.DisplayPointMeteogramAd(ct.Token);
                    break;
                default:
                    throw new MatchFailureException(
                        "C:\\Repositories\\dalleno\\DalleNo\\DalleNo.ViewModel\\MapViewModel.fs",
                        126,
                        30);
            }

            // The ad task is started without waiting, so this method returns while the ad may
            // still be on screen.
            FSharpAsync.Start(FSharpAsync.AwaitTask(adTask), null);
        }

        /// <summary>
        /// Opens the track meteogram for already converted coordinates, with a cancellable spinner
        /// shown until navigation completes.
        /// </summary>
        internal static void StartMeteogramFromTrack(MapViewModel viewModel, List<Coordinate> points, Unit unitVar0)
        {
            // Each navigation gets its own token source; the spinner's cancel button cancels it
            // through CancelSpinnerListener, and the token is passed to NavigateToMeteogramView.
            var spinnerAsyncSource = new CancellationTokenSource();
            Resolver.Resolve<ISpinnerService>()
                .ShowSpinner(new CancelSpinnerListener(spinnerAsyncSource));

            // Delay defers the work until Start; Bind awaits the navigation task and only then
            // hides the spinner.
            var navigation = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(
                FSharpFunc<Unit, FSharpAsync<Unit>>.FromConverter(
                    unitVar => ExtraTopLevelOperators.DefaultAsyncBuilder.Bind(
                        FSharpAsync.AwaitTask(
                            viewModel.self.Value.NavigationService
                                .NavigateToMeteogramView(
                                    points,
                                    viewModel.self.Value.Settings.AppState,
                                    string.Empty,
                                    spinnerAsyncSource.Token)),
                        FSharpFunc<Unit, FSharpAsync<Unit>>.FromConverter(
                            _ =>
                                {
                                    // This continuation runs on a thread-pool thread, because
                                    // Async.Start queues the workflow there.
                                    Resolver.Resolve<ISpinnerService>().HideSpinner();
                                    return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
                                }))));

            FSharpAsync.Start(navigation, null);
            // These resets run right after Start, not after navigation finishes, so the map is
            // back to idle while the meteogram is still loading.
            ResetMapView(viewModel, null);
            ResetDrawingState(viewModel, null);
        }

        /// <summary>
        /// Point counterpart of StartMeteogramFromTrack: same spinner, navigation and reset order,
        /// but for one coordinate and the point meteogram view.
        /// </summary>
        internal static void StartMeteogramFromPoint(MapViewModel viewModel, Coordinate position, Unit unitVar0)
        {
            var spinnerAsyncSource = new CancellationTokenSource();
            Resolver.Resolve<ISpinnerService>()
                .ShowSpinner(new CancelSpinnerListener(spinnerAsyncSource));

            var navigation = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(
                FSharpFunc<Unit, FSharpAsync<Unit>>.FromConverter(
                    unitVar => ExtraTopLevelOperators.DefaultAsyncBuilder.Bind(
                        FSharpAsync.AwaitTask(
                            viewModel.self.Value.NavigationService
                                .NavigateToPointMeteogramView(
                                    position,
                                    viewModel.self.Value.Settings.AppState,
                                    string.Empty,
                                    spinnerAsyncSource.Token)),
                        FSharpFunc<Unit, FSharpAsync<Unit>>.FromConverter(
                            _ =>
                                {
                                    Resolver.Resolve<ISpinnerService>().HideSpinner();
                                    return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
                                }))));

            FSharpAsync.Start(navigation, null);
            ResetMapView(viewModel, null);
            ResetDrawingState(viewModel, null);
        }

        /// <summary>
        /// Backs the map page's bindings and implements IDrawingFinishedListener so the drawing
        /// view can report finished strokes.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.ObjectType)]
        public class MapViewModel : INotifyPropertyChanged, IDrawingFinishedListener
        {
            internal IUserExperienceLogger uxLogger;

            /// <summary>
            /// Holds this same instance; most members go through self.Value rather than this, and
            /// both refer to one object.
            /// </summary>
            internal FSharpRef<MapViewModel> self;
            
            internal bool isGestureEnabled;

            internal bool showDrawingArea;

            internal bool allowDrawing;

            internal bool leftThumbPressed;

            internal bool leftThumbVisible;

            internal bool rightThumbPressed;

            internal bool rightThumbVisible;

            internal View dalleNoContent;

            /// <summary>
            /// Copy of the screen points from the last finished drawing, read by the ShowForecast
            /// message; null until a drawing has finished.
            /// </summary>
            internal List<Point> mapPoints;

            /// <summary>
            /// The three dialogs are built on first Value access, either by PreloadViews ahead of
            /// time or on first use, and reused afterwards.
            /// </summary>
            internal Lazy<ShowForecastDialog> forecastDialog;

            internal Lazy<ShowTrackModeDialog> trackModeDialog;

            internal Lazy<ShowSearchDialog> searchBoxDialog;
            
            internal IAdmobInterstitial adService;

            /// <summary>
            /// Backing F# event for INotifyPropertyChanged; raisePropertyChanged is its only
            /// trigger.
            /// </summary>
            internal FSharpEvent<PropertyChangedEventHandler, PropertyChangedEventArgs> propertyChanged;

            internal SettingsViewModel.SettingsPage settingsViewModel;

            internal IMapController mapControllerInstance;

            internal IEraseDrawingListener eraseListener;

            internal INavigationService navigator;

            internal IScreenCoordsToLocationConverter coordsConverter;

            internal ICommand showMyLocationCmd;

            internal ICommand showSearchBoxCmd;

            internal ICommand showTrackModeCmd;

            internal ICommand showPointForecastCmd;

            internal ICommand hideContentCmd;

            /// <summary>
            /// Prompt text shown on the sliding label; changeSlidingLabel sets it and raises the
            /// notification.
            /// </summary>
            internal string slidingText;

            internal bool mapScrollOff;

            internal bool isLandscape;

            /// <summary>
            /// Coordinate used by the ShowPointForecast message; it is only ever set from outside
            /// through CurrentPosition.
            /// </summary>
            internal Coordinate currentPoint;

            internal bool meteoContentVisible;

            /// <summary>
            /// Search dialog handed in by iOS through PreloadViews_iOS; on non-Android platforms
            /// showSearchBox reads its Value, so it must be Some there.
            /// </summary>
            internal FSharpOption<SearchDialog> searchBoxDialogIos;

            /// <summary>
            /// Order matters: self must exist before any member uses it, and subscribe runs last,
            /// once every field the message handler reads is in place. IAdmobInterstitial and
            /// ILocalize must be registered with the Resolver before construction.
            /// </summary>
            public MapViewModel(ISettings settings, IUserExperienceLogger uxLogger)
            {
                this.uxLogger = uxLogger;
                self = new FSharpRef<MapViewModel>(this);
                propertyChanged = new FSharpEvent<PropertyChangedEventHandler, PropertyChangedEventArgs>();
                adService = Resolver.Resolve<IAdmobInterstitial>();
                // The dialogs' lazy factories read settingsViewModel.AppState, so the settings
                // page is created before them.
                settingsViewModel = new SettingsViewModel.SettingsPage(settings, uxLogger);
                // The dialogs share the menu's AppState, so the chosen mode and speed reach the forecasts.
                forecastDialog = new Lazy<ShowForecastDialog>(() => new ShowForecastDialog { BindingContext = new ShowForecastDialogViewModel(settingsViewModel.AppState) });
                trackModeDialog = new Lazy<ShowTrackModeDialog>(() => new ShowTrackModeDialog(settingsViewModel.AppState));
                searchBoxDialog = new Lazy<ShowSearchDialog>(() => new ShowSearchDialog());
                showSearchBoxCmd = new Command(showSearchBox);
                showTrackModeCmd = new Command(showTrackModeBox);
                // Checks connectivity first: when offline the command shows an alert and
                // broadcasts HideContent instead of opening the point forecast dialog.
                showPointForecastCmd = new Command(() => checkConnectivity(FSharpFunc<Unit, Unit>.FromConverter(_ => { showPointForecastDialog(); return null; }), null));
                hideContentCmd = new Command(UITransition.hideContent);
                // Assigned to the fields directly, so no change notifications go out before any
                // view has bound.
                leftThumbVisible = rightThumbVisible = true;
                slidingText = getResource("FingerOnMap");
                subscribe();
            }

            public SettingsViewModel.SettingsPage Settings
            {
                get { return this.settingsViewModel; }
            }

            /// <summary>
            /// Set by the page that hosts the map; until then it is null, and thumb presses, pin
            /// clearing and location messages would fail.
            /// </summary>
            public IMapController MapController
            {
                get { return this.mapControllerInstance; }
                set { this.mapControllerInstance = value; }
            }

            /// <summary>
            /// Set from outside; ResetDrawingState calls Erase on it.
            /// </summary>
            public IEraseDrawingListener EraseDrawingListener
            {
                get { return this.eraseListener; }
                set { this.eraseListener = value; }
            }

            /// <summary>
            /// Set from outside; every meteogram navigation and PreloadViews use it.
            /// </summary>
            public INavigationService NavigationService
            {
                get { return this.navigator; }
                set { this.navigator = value; }
            }

            /// <summary>
            /// Set from outside; the ShowForecast message uses it to turn drawn screen points into
            /// coordinates.
            /// </summary>
            public IScreenCoordsToLocationConverter ScreenCoordsToLocationConverter
            {
                get { return this.coordsConverter; }
                set { this.coordsConverter = value; }
            }

            public ICommand ShowMyLocationCommand
            {
                get { return this.showMyLocationCmd; }
                set { this.showMyLocationCmd = value; }
            }

            public ICommand ShowSearchBoxCommand
            {
                get { return this.showSearchBoxCmd; }
                set { this.showSearchBoxCmd = value; }
            }

            public ICommand ShowTrackModeCommand
            {
                get { return this.showTrackModeCmd; }
                set { this.showTrackModeCmd = value; }
            }

            public ICommand ShowPointForecastCommand
            {
                get { return this.showPointForecastCmd; }
                set { this.showPointForecastCmd = value; }
            }

            public ICommand HideContentCommand
            {
                get { return this.hideContentCmd; }
                set { this.hideContentCmd = value; }
            }

            /// <summary>
            /// The setter raises no notification; bound views only see changes made through
            /// changeSlidingLabel.
            /// </summary>
            public string SlidingText
            {
                get { return this.slidingText; }
                set { this.slidingText = value; }
            }

            /// <summary>
            /// The setter raises no notification, so every caller that changes it raises
            /// "MapScrollDisabled" itself.
            /// </summary>
            public bool MapScrollDisabled
            {
                get { return this.mapScrollOff; }
                set { this.mapScrollOff = value; }
            }

            public bool Landscape
            {
                get { return this.isLandscape; }
                set { this.isLandscape = value; }
            }

            public Coordinate CurrentPosition
            {
                get { return this.currentPoint; }
                set { this.currentPoint = value; }
            }

            /// <summary>
            /// Kept in step by the DalleNoContent setter, which also raises its notification.
            /// </summary>
            public bool IsDalleNoContentVisible
            {
                get { return this.meteoContentVisible; }
                set { this.meteoContentVisible = value; }
            }

            public FSharpOption<SearchDialog> SearchBoxDialog_iOS
            {
                get { return this.searchBoxDialogIos; }
                set { this.searchBoxDialogIos = value; }
            }
            
            /// <summary>
            /// Routes handler registration to the F# event's Publish, so raisePropertyChanged
            /// reaches every bound view.
            /// </summary>
            event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
            {
                add { propertyChanged.Publish.AddHandler(value); }
                remove { propertyChanged.Publish.RemoveHandler(value); }
            }

            /// <summary>
            /// Returns this view model itself, which is what the drawing view calls DrawingFinished
            /// on.
            /// </summary>
            public ViewModels.MapViewModel DrawingFinishedListener
            {
                get { return this.self.Value; }
            }

            /// <summary>
            /// Kept as the inverse of AllowDrawing: while drawing is allowed, map gestures are off.
            /// </summary>
            public bool IsGestureEnabled
            {
                get { return this.isGestureEnabled; }
                set
                {
                    this.isGestureEnabled = value;
                    this.raisePropertyChanged("IsGestureEnabled");
                }
            }

            /// <summary>
            /// true locks the map (gestures off, scrolling disabled) so finger strokes draw instead
            /// of panning; false frees it. Both notifications are raised here because
            /// MapScrollDisabled's own setter raises none.
            /// </summary>
            public bool AllowDrawing
            {
                get { return this.allowDrawing; }
                set
                {
                    this.allowDrawing = value;
                    this.IsGestureEnabled = value == false;
                    this.MapScrollDisabled = value;
                    this.raisePropertyChanged("MapScrollDisabled");
                    this.raisePropertyChanged("AllowDrawing");
                }
            }

            public bool ShowDrawingArea
            {
                get
                {
                    return this.showDrawingArea;
                }

                set
                {
                    this.showDrawingArea = value;
                    this.raisePropertyChanged("ShowDrawingArea");
                }
            }

            /// <summary>
            /// Pressing enters track drawing: the drawing area shows, drawing is allowed, the right
            /// thumb hides, the prompt changes and pins are cleared. Releasing undoes the first
            /// three but leaves the prompt and pins as they are. MapController must be set before a
            /// press.
            /// </summary>
            public bool LeftThumbPressed
            {
                get { return this.leftThumbPressed; }
                set
                {
                    this.leftThumbPressed = value;

                    if (this.leftThumbPressed == true)
                    {
                        this.self.Value.ShowDrawingArea = true;
                        this.self.Value.AllowDrawing = true;
                        this.self.Value.RightThumbVisible = false;
                        this.changeSlidingLabel(this.getResource("FingerOnMapTrack"));
                        this.self.Value.MapController.ClearPins();
                    }
                    else
                    {
                        this.self.Value.ShowDrawingArea = false;
                        this.self.Value.AllowDrawing = false;
                        this.self.Value.RightThumbVisible = true;
                    }

                    // Raised last, after the dependent properties have already been announced.
                    this.raisePropertyChanged("LeftThumbPressed");
                }
            }

            public bool LeftThumbVisible
            {
                get { return this.leftThumbVisible; }
                set
                {
                    this.leftThumbVisible = value;
                    this.raisePropertyChanged("LeftThumbVisible");
                }
            }

            public bool RightThumbVisible
            {
                get { return this.rightThumbVisible; }
                set
                {
                    this.rightThumbVisible = value;
                    this.raisePropertyChanged("RightThumbVisible");
                }
            }

            /// <summary>
            /// Mirror of LeftThumbPressed: either thumb leads to the same drawing mode and hides
            /// the other one while pressed.
            /// </summary>
            public bool RightThumbPressed
            {
                get { return this.rightThumbPressed; }
                set
                {
                    this.rightThumbPressed = value;

                    if (this.rightThumbPressed == true)
                    {
                        this.self.Value.ShowDrawingArea = true;
                        this.self.Value.AllowDrawing = true;
                        this.self.Value.LeftThumbVisible = false;
                        this.changeSlidingLabel(this.getResource("FingerOnMapTrack"));
                        this.self.Value.MapController.ClearPins();
                    }
                    else
                    {
                        this.self.Value.ShowDrawingArea = false;
                        this.self.Value.AllowDrawing = false;
                        this.self.Value.LeftThumbVisible = true;
                    }

                    this.raisePropertyChanged("RightThumbPressed");
                }
            }

            /// <summary>
            /// Any non-null view makes the content slot visible and null hides it; visibility is
            /// announced before the new content.
            /// </summary>
            public View DalleNoContent
            {
                get { return this.dalleNoContent; }
                set
                {
                    this.dalleNoContent = value;
                    if (!object.Equals(this.dalleNoContent, null))
                    {
                        this.self.Value.IsDalleNoContentVisible = true;
                    }
                    else
                    {
                        this.self.Value.IsDalleNoContentVisible = false;
                    }

                    this.raisePropertyChanged("IsDalleNoContentVisible");
                    this.raisePropertyChanged("DalleNoContent");
                }
            }

            /// <summary>
            /// The HideContent broadcast goes out before the label change, so a handler that resets
            /// the label during Send cannot overwrite HereYouAreLabel.
            /// </summary>
            public void ShowHereYouAreLabel()
            {
                MessagingCenter.Send<UITransition.ContentTransition>(
                    UITransition.ContentTransition.HideContent,
                    UITransition.empty);
                this.changeSlidingLabel(this.getResource("HereYouAreLabel"));
            }

            /// <summary>
            /// Reverts only when the label shows exactly the localized HereYouAreLabel text; any
            /// other prompt is left as it is.
            /// </summary>
            public void HideHereYouAreLabel()
            {
                if (string.Equals(this.SlidingText, this.getResource("HereYouAreLabel")))
                {
                    this.changeSlidingLabel(this.getResource("FingerOnMap"));
                }
            }

            /// <summary>
            /// Reading each Lazy's Value builds the dialog once on a background workflow, so later
            /// opens reuse it; the local variables exist only to force creation.
            /// </summary>
            public void PreloadViews()
            {
                var preload = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(
                    FSharpFunc<Unit, FSharpAsync<Unit>>.FromConverter(
                        unitVar =>
                            {
                                var forecastView = this.forecastDialog.Value;
                                var searchView = this.searchBoxDialog.Value;
                                var trackModeView = this.trackModeDialog.Value;
                                this.self.Value.NavigationService.PreloadMeteogramView();
                                return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
                            }));
                FSharpAsync.Start(preload, null);
            }

            /// <summary>
            /// On iOS the search dialog comes from the caller instead of the lazy factory, so it is
            /// stored first and only the other two dialogs are built.
            /// </summary>
            public void PreloadViews_iOS(FSharpOption<SearchDialog> dialog)
            {
                this.self.Value.SearchBoxDialog_iOS = dialog;
                var preload = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(
                    FSharpFunc<Unit, FSharpAsync<Unit>>.FromConverter(
                        unitVar =>
                            {
                                var forecastView = this.forecastDialog.Value;
                                var trackModeView = this.trackModeDialog.Value;
                                this.self.Value.NavigationService.PreloadMeteogramView();
                                return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
                            }));
                FSharpAsync.Start(preload, null);
            }

            /// <summary>
            /// Reapplies localized text after a language change, to the sliding label, the settings
            /// page and each dialog already created; the IsValueCreated checks avoid building a
            /// dialog just to relabel it.
            /// </summary>
            public void InvalideTextResources()
            {
                this.changeSlidingLabel(this.getResource("FingerOnMap"));
                this.self.Value.Settings.InvalideTextResources();
                if (this.trackModeDialog.IsValueCreated)
                {
                    this.trackModeDialog.Value.InvalidateTextResources();
                }

                if (this.forecastDialog.IsValueCreated)
                {
                    this.forecastDialog.Value.InvalidateTextResources();
                }

                if (string.Equals(Device.RuntimePlatform, "Android"))
                {
                    if (this.searchBoxDialog.IsValueCreated)
                    {
                        this.searchBoxDialog.Value.InvalidateTextResources();
                    }
                }
                else
                {
                    // An F# None option is null in C#, so the null check skips relabelling when no
                    // iOS dialog was supplied.
                    var iosSearchDialog = self.Value.SearchBoxDialog_iOS;
                    if (iosSearchDialog != null)
                    {
                        iosSearchDialog.Value.InvalidateTextResources();
                    }
                }
            }

            /// <summary>
            /// Removes the registration for this subscriber under the empty message key; the
            /// constructor already subscribes, so Subscribe should follow an Unsubscribe to keep a
            /// single registration.
            /// </summary>
            public void Unsubscribe()
            {
                MessagingCenter.Unsubscribe<UITransition.ContentTransition>(this, string.Empty);
            }

            public void Subscribe()
            {
                this.subscribe();
            }

            /// <summary>
            /// The sender is self.Value, the same instance bound views hold.
            /// </summary>
            internal void raisePropertyChanged(string s)
            {
                this.propertyChanged.Trigger(
                    this.self.Value,
                    new PropertyChangedEventArgs(s));
            }

            /// <summary>
            /// ILocalize is resolved on each call, so the current language applies to every lookup.
            /// </summary>
            internal string getResource(string k)
            {   
                return Resolver.Resolve<ILocalize>().GetString(k);
            }

            /// <summary>
            /// The only path that both changes SlidingText and announces it.
            /// </summary>
            internal void changeSlidingLabel(string text)
            {
                this.self.Value.SlidingText = text;
                this.raisePropertyChanged("SlidingText");
            }

            /// <summary>
            /// Notify is turned off while the dialog is placed in the content slot and the screen
            /// is logged, then turned back on, so the dialog's view model stays quiet during
            /// display. Its BindingContext must be a ShowTrackModeDialogViewModel, or the cast
            /// throws.
            /// </summary>
            internal void showTrackModeBox()
            {
                this.changeSlidingLabel(this.getResource("SelectTrackModeLabel"));
                View trackModeContent = trackModeDialog.Value;
                var dialogViewModel = (ShowTrackModeDialogViewModel)trackModeContent.BindingContext;
                dialogViewModel.Notify = false;
                this.self.Value.DalleNoContent = this.trackModeDialog.Value;
                Resolver.Resolve<ICurrentScreenLogger>().TrackModeScreen();
                dialogViewModel.Notify = true;
            }

            /// <summary>
            /// When offline the alert is started without waiting and the method returns with the
            /// label and content unchanged.
            /// </summary>
            internal void showSearchBox()
            {
                if (!Resolver.Resolve<IConnectivity>().IsOnline())
                {
                    var localize = Resolver.Resolve<ILocalize>();
                    var alert = Resolver.Resolve<IEntryPopupLoader>().DisplayAlertAsync(
                        localize.GetString("NoInternetConnectionHeader"),
                        localize.GetString("NoInternetConnectionBody"));

                    var alertAsync = FSharpAsync.Ignore(FSharpAsync.AwaitTask(alert));

                    FSharpAsync.Start(alertAsync, null);
                    return;
                }

                this.changeSlidingLabel(this.getResource("SearchLabel"));
                Resolver.Resolve<ICurrentScreenLogger>().SearchScreen();
                if (string.Equals(Device.RuntimePlatform, "Android"))
                {
                    this.self.Value.DalleNoContent = searchBoxDialog.Value;
                }
                else
                {
                    // Reads the option's Value, so SearchBoxDialog_iOS must have been supplied via
                    // PreloadViews_iOS.
                    this.self.Value.DalleNoContent = this.self.Value.SearchBoxDialog_iOS.Value;
                }
            }

            /// <summary>
            /// Opens the shared forecast dialog for a drawn track; non-premium users get the track
            /// interstitial preloaded so it is ready when the forecast is confirmed.
            /// </summary>
            internal void showForecastDialog()
            {
                if (!this.self.Value.Settings.AppState.Premium)
                {
                    this.adService.Preload(AdType.TrackMeteogram);
                }

                // AllowDrawing false also sets MapScrollDisabled false, so the next line must
                // follow it to keep the map locked while the dialog is open.
                this.self.Value.AllowDrawing = false;
                this.self.Value.MapScrollDisabled = true;
                this.raisePropertyChanged("MapScrollDisabled");
                this.changeSlidingLabel(this.getResource("FingerOnMap"));
                var view = this.forecastDialog.Value;
                // The same dialog instance serves track and point forecasts; this call sets which
                // one it targets before it is shown.
                view.PointToTrackMeteogram();

                // Set last, so the content slot becomes visible only after the dialog is
                // configured.
                this.self.Value.DalleNoContent = view;
            }

            /// <summary>
            /// Point-forecast counterpart of showForecastDialog: preloads the point interstitial,
            /// locks the map the same way and targets the point meteogram.
            /// </summary>
            internal void showPointForecastDialog()
            {
                if (!this.self.Value.Settings.AppState.Premium)
                {
                    this.adService.Preload(AdType.PointMeteogram);
                }

                this.self.Value.AllowDrawing = false;
                this.self.Value.MapScrollDisabled = true;
                this.raisePropertyChanged("MapScrollDisabled");
                this.changeSlidingLabel(this.getResource("ShowForecastLabel"));
                var view = this.forecastDialog.Value;
                view.PointToPointMeteogram();

                this.self.Value.DalleNoContent = view;
            }

            /// <summary>
            /// Runs cont only when online; otherwise the alert is started without waiting and
            /// HideContent is broadcast so the map returns to idle.
            /// </summary>
            internal void checkConnectivity(FSharpFunc<Unit, Unit> cont, Unit unitVar1)
            {
                if (!Resolver.Resolve<IConnectivity>().IsOnline())
                {
                    var localize = Resolver.Resolve<ILocalize>();
                    var alert = Resolver.Resolve<IEntryPopupLoader>().DisplayAlertAsync(
                        localize.GetString("NoInternetConnectionHeader"),
                        localize.GetString("NoInternetConnectionBody"));

                    var alertAsync = FSharpAsync.Ignore(FSharpAsync.AwaitTask(alert));

                    FSharpAsync.Start(alertAsync, null);
                    MessagingCenter.Send<UITransition.ContentTransition>(
                        UITransition.ContentTransition.HideContent,
                        UITransition.empty);

                    return;
                }

                cont.Invoke(null);
            }

            /// <summary>
            /// Registers the handler that turns each ContentTransition message into changes of view
            /// state, ads or navigation.
            /// </summary>
            internal void subscribe()
            {
                MessagingCenter.Subscribe<UITransition.ContentTransition>(
                    this.self.Value,
                    string.Empty,
                    (obj) =>
                        {
                            switch (obj.Tag)
                            {
                                // Full reset: content cleared, drawing mode left, settings menu
                                // closed and pins removed.
                                case UITransition.ContentTransition.Tags.HideContent:
                                    ResetMapView(this, null);
                                    ResetDrawingState(this, null);
                                    this.self.Value.Settings.IsMenuOpen = false;
                                    this.self.Value.MapController.ClearPins();
                                    break;
                                // Only the content slot is cleared before moving the map; the
                                // drawing state is left unchanged.
                                case UITransition.ContentTransition.Tags.ShowLocation:
                                    var location = (obj as UITransition.ContentTransition.ShowLocation).Item;

                                    ResetMapView(this, null);
                                    this.self.Value.MapController.ShowLocation(location);
                                    break;
                                case UITransition.ContentTransition.Tags.ShowLocationAndChangeZoom:
                                    var zoomLocation = (obj as UITransition.ContentTransition.ShowLocationAndChangeZoom).Item1;
                                    var zoom = (obj as UITransition.ContentTransition.ShowLocationAndChangeZoom).Item2;

                                    ResetMapView(this, null);
                                    // The coordinate and zoom are passed as one tuple.
                                    this.self.Value.MapController.ShowLocation(new Tuple<Coordinate, double>(zoomLocation, zoom));
                                    break;
                                case UITransition.ContentTransition.Tags.ShowDalleNoContent:
                                    var content = (obj as UITransition.ContentTransition.ShowDalleNoContent).Item;
                                    this.self.Value.DalleNoContent = content;
                                    break;
                                // The message's Item1 is not used; DisplayTransitionAd re-sends
                                // ShowForecast, so the ShowForecast case below starts navigation
                                // while the ad shows with the message's cancellation source.
                                case UITransition.ContentTransition.Tags.ShowAd:
                                    var adCancellation = (obj as UITransition.ContentTransition.ShowAd).Item2;
                                    DisplayTransitionAd(this, UITransition.ContentTransition.ShowForecast, adCancellation);
                                    break;
                                case UITransition.ContentTransition.Tags.ShowPointAd:
                                    var pointAdCancellation = (obj as UITransition.ContentTransition.ShowPointAd).Item2;
                                    DisplayTransitionAd(this, UITransition.ContentTransition.ShowPointForecast, pointAdCancellation);
                                    break;
                                // The ad runs first with no cancellation, then ContinueWith starts
                                // the track navigation once the ad task ends, whether it
                                // completed, faulted or was cancelled.
                                case UITransition.ContentTransition.Tags.ShowTrackAd:
                                    var trackPoints = (obj as UITransition.ContentTransition.ShowTrackAd).Item1;
                                    var trackAd = FSharpAsync.AwaitTask(
                                        this.adService
                                            .DisplayTrackMeteogramAd(CancellationToken.None)
                                            .ContinueWith(
                                                task => StartMeteogramFromTrack(this, trackPoints, null)));
                                    FSharpAsync.Start(trackAd, null);
                                    break;
                                case UITransition.ContentTransition.Tags.ShowPointTrackAd:
                                    var adPosition = (obj as UITransition.ContentTransition.ShowPointTrackAd).Item;
                                    var pointAd = FSharpAsync.AwaitTask(
                                        this.adService
                                            .DisplayPointMeteogramAd(CancellationToken.None)
                                            .ContinueWith(
                                                task => StartMeteogramFromPoint(this, adPosition, null)));
                                    FSharpAsync.Start(pointAd, null);
                                    break;
                                // Converts mapPoints from the last finished drawing, so
                                // DrawingFinished must have run and
                                // ScreenCoordsToLocationConverter must be set; the conversion
                                // happens before the workflow starts.
                                case UITransition.ContentTransition.Tags.ShowForecast:
                                    var spinnerAsyncSource1 = new CancellationTokenSource();
                                    Resolver.Resolve<ISpinnerService>()
                                        .ShowSpinner(
                                            new CancelSpinnerListener(
                                                spinnerAsyncSource1));

                                    var routePoints = this.self.Value.ScreenCoordsToLocationConverter.Convert(this.mapPoints);
                                    var trackNavigation = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(
                                        FSharpFunc<Unit, FSharpAsync<Unit>>.FromConverter(
                                            unitVar => ExtraTopLevelOperators.DefaultAsyncBuilder.Bind(
                                                FSharpAsync.AwaitTask(
                                                    self.Value.NavigationService
                                                        .NavigateToMeteogramView(
                                                            routePoints,
                                                            self.Value.Settings.AppState,
                                                            string.Empty,
                                                            spinnerAsyncSource1.Token)),
                                                FSharpFunc<Unit, FSharpAsync<Unit>>.FromConverter(
                                                    _ =>
                                                        {
                                                            // The continuation runs off the UI thread, so pin
                                                            // clearing is queued back onto the main thread.
                                                            Device.BeginInvokeOnMainThread(
                                                                () => this.self.Value.MapController.ClearPins());
                                                            // Each point is logged as "lat,lon" with six
                                                            // decimals in invariant culture; for example 46.5
                                                            // and 11.25 become "46.500000,11.250000".
                                                            this.uxLogger.TrackMeteogramDisplayed(
                                                                ArrayModule.OfSeq(
                                                                    SeqModule.Map(
                                                                        FSharpFunc<Coordinate, string>.FromConverter(
                                                                            x => string.Format(
                                                                                CultureInfo.InvariantCulture,
                                                                                "{0:F6},{1:F6}",
                                                                                x.Latitude,
                                                                                x.Longitude)),
                                                                        routePoints)));
                                                            Resolver.Resolve<ISpinnerService>().HideSpinner();
                                                            return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
                                                        }))));

                                    FSharpAsync.Start(trackNavigation, null);
                                    ResetMapView(this, null);
                                    ResetDrawingState(this, null);
                                    break;
                                // CurrentPosition is read inside the workflow when it runs, not
                                // when the message arrives.
                                case UITransition.ContentTransition.Tags.ShowPointForecast:
                                    var spinnerAsyncSource2 = new CancellationTokenSource();
                                    Resolver.Resolve<ISpinnerService>()
                                        .ShowSpinner(
                                            new CancelSpinnerListener(
                                                spinnerAsyncSource2));

                                    var pointNavigation = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(
                                        FSharpFunc<Unit, FSharpAsync<Unit>>.FromConverter(
                                            unitVar => ExtraTopLevelOperators.DefaultAsyncBuilder.Bind(
                                                FSharpAsync.AwaitTask(
                                                    self.Value.NavigationService
                                                        .NavigateToPointMeteogramView(
                                                            this.self.Value.CurrentPosition,
                                                            self.Value.Settings.AppState,
                                                            string.Empty,
                                                            spinnerAsyncSource2.Token)),
                                                FSharpFunc<Unit, FSharpAsync<Unit>>.FromConverter(
                                                    _ =>
                                                        {
                                                            Device.BeginInvokeOnMainThread(
                                                                () => this.self.Value.MapController.ClearPins());
                                                            this.uxLogger.PointMeteogramDisplayed(
                                                                this.self.Value.CurrentPosition.Latitude.ToString(),
                                                                this.self.Value.CurrentPosition.Longitude.ToString());
                                                            Resolver.Resolve<ISpinnerService>().HideSpinner();
                                                            return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
                                                        }))));

                                    FSharpAsync.Start(pointNavigation, null);
                                    ResetMapView(this, null);
                                    ResetDrawingState(this, null);
                                    break;
                                // Other tags are ignored here.
                                default:
                                    break;
                            }
                        });
            }
            
            /// <summary>
            /// Copies the points so later changes to the caller's list do not alter what the
            /// ShowForecast message converts.
            /// </summary>
            void IDrawingFinishedListener.DrawingFinished(List<Point> points)
            {
                this.mapPoints = new List<Point>(points);

                FSharpFunc<Unit, Unit> continuation = FSharpFunc<Unit, Unit>.FromConverter(
                    unitVar =>
                        {
                            this.showForecastDialog();
                            return null;
                        });
                
                this.checkConnectivity(continuation, null);
                // Runs after checkConnectivity, so when online it replaces the FingerOnMap prompt
                // that showForecastDialog has just set.
                changeSlidingLabel(getResource("ShowForecastLabel"));
            }
        }

        /// <summary>
        /// Links the spinner's cancel action to one navigation's token source; each navigation
        /// creates its own listener.
        /// </summary>
        internal sealed class CancelSpinnerListener : ICancelSpinerListener
        {
            private readonly CancellationTokenSource cancellationTokenSource;

            internal CancelSpinnerListener(CancellationTokenSource cancellationTokenSource)
            {
                this.cancellationTokenSource = cancellationTokenSource;
            }

            void ICancelSpinerListener.Cancel()
            {
                this.cancellationTokenSource.Cancel();
            }
        }

        /// <summary>
        /// Turns drawn screen points into map coordinates; AllowNullLiteral lets the property
        /// holding it be null until it is assigned.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.ObjectType)]
        [AllowNullLiteral]
        public interface IScreenCoordsToLocationConverter
        {
            List<Coordinate> Convert(List<Point> p0);
        }

        /// <summary>
        /// Receives the screen points of a finished drawing; MapViewModel implements it to start
        /// the forecast flow.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.ObjectType)]
        [AllowNullLiteral]
        public interface IDrawingFinishedListener
        {
            void DrawingFinished(List<Point> p0);
        }
    }
}
