/*
 * Turns a route or a single location into a weather meteogram page. Most navigation methods run
 * the weather fetch and view-model building on a worker thread through Task.Run, then post view
 * binding and page pushes to the UI thread with Device.BeginInvokeOnMainThread. Track meteograms
 * reuse one shared MeteogramViewVertical held in meteogramView, which PreloadMeteogramView creates
 * on demand; point meteograms get a fresh PointMeteogram page each time. Cancellation is checked
 * between steps. The static failure handlers hide the spinner and show an alert only in the
 * foreground. A successful track result found while the app is backgrounded is persisted through
 * SaveState instead of being pushed.
 */
using DalleNo.ExternalAPIs;
using DalleNo.Meteogram.UI;
using DalleNo.SharedKernel;
using DalleNo.SharedKernel.Generic;
using DalleNo.ViewModel;
using static DalleNo.ViewModel.MeteogramViewModel;
using MeteogramViewModel = DalleNo.ViewModel.MeteogramViewModel.TrackMeteogramViewModel;
using DalleNo.ViewModel.PointMeteogram;
using Microsoft.FSharp.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using XLabs.Ioc;

namespace DalleNo.Views
{
    public class NavigationService: INavigationService
    {
        /// <summary>
        /// Shared track-meteogram page, reused across navigations; it is null until
        /// PreloadMeteogramView runs and is replaced with a new instance on each later call to it.
        /// </summary>
        MeteogramViewVertical meteogramView;
        readonly IConnectivity connectivity;
        /// <summary>
        /// The failure handlers are static and resolve their own IEntryPopupLoader and ILocalize
        /// through Resolver, not through these fields.
        /// </summary>
        readonly IEntryPopupLoader entryPopupLoader;
        readonly ILocalize localize;
        /// <summary>
        /// Source of HttpClient instances; each request lambda and provider below calls Get()
        /// itself rather than holding one client.
        /// </summary>
        readonly IHttpClientPool httpClientPool;

        public NavigationService(IConnectivity connectivity, IEntryPopupLoader entryPopupLoader, ILocalize localize, IHttpClientPool httpClientPool)
        {
            this.connectivity = connectivity;
            this.entryPopupLoader = entryPopupLoader;
            this.localize = localize;
            this.httpClientPool = httpClientPool;
        }

        /// <summary>
        /// Replaces meteogramView with a new page. Callers use it to create the view before first
        /// use and, on iOS, to recover when pushing the existing page throws.
        /// </summary>
        public void PreloadMeteogramView()
        {
            meteogramView = new MeteogramViewVertical();
        }

        /// <summary>
        /// Binds an already built view model to the shared page and pushes it. meteogramView must
        /// be non-null, so PreloadMeteogramView must have run first, and vm must be a
        /// TrackMeteogramViewModel or the cast inside the queued action throws. The binding is
        /// queued on the UI thread while the push is awaited directly, and ChangeLogo(true) runs
        /// once the push completes.
        /// </summary>
        public async Task NavigateToMeteogramViewWithVM(object vm)
        {
            Device.BeginInvokeOnMainThread(() => {
                meteogramView.AssignVM((MeteogramViewModel)vm);
            });
            await Application.Current.MainPage.Navigation.PushAsync(meteogramView);
            App.ChangeLogo(true);
        }

        /// <summary>
        /// Builds a track meteogram from points that already carry times and skips route building.
        /// Weather is fetched for timedPoints, and a view model is made from roadPath and the
        /// entries. The shared page is then bound and pushed, or the state is saved if the app is
        /// backgrounded. Passing cancellationToken to Task.Run also cancels the task if the token
        /// is already cancelled before the task starts.
        /// </summary>
        public Task NavigateToMeteogramViewWithoutBuildingPath(IEnumerable<Tuple<Coordinate, DateTime, double>> timedPoints, AppState appState, string savedName, RoadPath roadPath, CancellationToken cancellationToken)
        {
            return Task.Run(() => {

                // Once the task is running, cancellation is polled rather than thrown, so a
                // cancelled call returns quietly and shows nothing.
                if (cancellationToken.IsCancellationRequested)
                    return;

                // Blocks this worker thread until weather for all timed points is fetched and
                // turned into UI entries in the chosen temperature, wind and speed units.
                var weatherEntries = TrackMeteogramUIBuilder.buildFor(
                    appState.TempUnit,
                    appState.WindSpeedUnit,
                    appState.SpeedUnit,
                    timedPoints,
                    WorldWeatherOnlineAPI.createProviderForMultiple(
                    SettingsRepository.getLanguage(""),
                    async (y) =>
                    {
                        // Sends the request parameters, given as name/value tuples, to the weather
                        // endpoint as a form-encoded POST body and returns the response body as
                        // text.
                        return await (await httpClientPool.Get().PostAsync("https://api.worldweatheronline.com/premium/v1/weather.ashx", new FormUrlEncodedContent(y.Select(t => new KeyValuePair<string, string>(t.Item1, t.Item2))))).Content.ReadAsStringAsync();
                    },
                    async x =>
                    {
                        // Plain GET on the given URL, returning the response body as text.
                        return await (await httpClientPool.Get().GetAsync(x)).Content.ReadAsStringAsync();
                    }));

                if (weatherEntries.IsSuccess)
                {
                    var settings = Resolver.Resolve<ISettings>();
                    // A null or empty savedName becomes None; any other name is passed to the view
                    // model as Some.
                    var nameOption = string.IsNullOrEmpty(savedName) ? FSharpOption<string>.None : FSharpOption<string>.Some(savedName);

                    // This cast assumes roadPath is always the Path case of RoadPath; another
                    // case throws InvalidCastException inside the task, which surfaces as a
                    // faulted task rather than an alert.
                    var path = (DalleNo.SharedKernel.RoadPath.Path)roadPath;

                    var points = new List<Coordinate>();

                    // The coordinates come from Item1 of each element. If timedPoints is the Path
                    // case they are read from its own sequence, otherwise from each tuple
                    // directly; the times and third values are dropped.
                    if (timedPoints is DalleNo.SharedKernel.RoadPath.Path)
                    {
                        var timedPath = (DalleNo.SharedKernel.RoadPath.Path)timedPoints;

                        points = timedPath.Item1.Select(
                            triple =>
                            new Coordinate(
                                triple.Item1.Latitude,
                                triple.Item1.Longitude
                            )).ToList();
                    }
                    else {

                        points = timedPoints.Select(
                            triple =>
                            new Coordinate(
                                triple.Item1.Latitude,
                                triple.Item1.Longitude
                            )).ToList();
                        
                    }

                    // The last argument repeats the path's coordinates as Some; it is a lazy LINQ
                    // Select over path.Item1, not a materialised list.
                    var vm = new MeteogramViewModel(
                        path,
                        ((Result<List<WeatherEntryForUI>, WorldWeatherOnlineAPI.Error>.Success)weatherEntries).Item,
                        points,
                        appState,
                        nameOption,
                        FSharpOption<IEnumerable<Coordinate>>.Some(path.Item1.Select(
                            triple => new Coordinate(
                                triple.Item1.Latitude,
                                triple.Item1.Longitude
                            )
                        )));

                    // Creates the shared page if nothing preloaded it, so the copy taken below is
                    // never null.
                    if (meteogramView == null)
                        PreloadMeteogramView();
                    // The one view is bound and pushed, though a map page started meanwhile preloads another.
                    var view = meteogramView;

                    if (cancellationToken.IsCancellationRequested)
                        return;

                    // The binding is queued ahead of the push below, so the page has its view
                    // model before it is shown. Later cancellation checks cannot withdraw actions
                    // that are already queued.
                    Device.BeginInvokeOnMainThread(() => {
                        view.AssignVM(vm);
                    });


                    if (cancellationToken.IsCancellationRequested)
                        return;

                    Device.BeginInvokeOnMainThread(() => {

                        // Checked when the queued action runs, not when the weather arrived, so an
                        // app sent to the background during the fetch saves its state instead of
                        // pushing the page.
                        if (!App.IsBackgrounded)
                        {
                            vm.Settings = settings;

                            // Not awaited, so ChangeLogo(true) runs as soon as the push has
                            // started.
                            Application.Current.MainPage.Navigation.PushAsync(view);
                            App.ChangeLogo(true);
                        }
                        else
                        {
                            // Persists the route points, the weather entries, speed, premium flag
                            // and timed points instead of showing the page.
                            SaveState(points, ((Result<List<WeatherEntryForUI>, WorldWeatherOnlineAPI.Error>.Success)weatherEntries).Item, appState.CurrentSpeed, appState.Premium, timedPoints);
                        }
                    });

                }
                else {
                    // Every builder failure, whatever its error case, is reported with the timeout
                    // alert.
                    NavigationFailedDueToTimeout();
                }
            }, cancellationToken);
        }

        /// <summary>
        /// Builds the whole track meteogram from raw route points. MeteogramViewModel.From fetches
        /// the weather and returns both the view model and the timed track it computed. Failures
        /// are mapped to too-long, too-short or timeout alerts. On success the shared page is bound
        /// and pushed, or the state is saved if the app is backgrounded.
        /// </summary>
        public Task NavigateToMeteogramView(List<Coordinate> points, AppState appState, string savedName, CancellationToken cancellationToken)
        {

            return Task.Run(() => {

                var sw = new Stopwatch();
                sw.Start();
                var nameOption = string.IsNullOrEmpty(savedName) ? FSharpOption<string>.None : FSharpOption<string>.Some(savedName);

                if (cancellationToken.IsCancellationRequested)
                    return;

                var result = MeteogramViewModel.From(async (y) =>
                {
                    return await (await httpClientPool.Get().PostAsync("https://api.worldweatheronline.com/premium/v1/weather.ashx", new FormUrlEncodedContent(y.Select(t => new KeyValuePair<string, string>(t.Item1, t.Item2))))).Content.ReadAsStringAsync();
                }, async x =>
                {
                    var request = await httpClientPool.Get().GetAsync(x);

                    return await request.Content.ReadAsStringAsync();
                }, appState, points, nameOption);


                if (result.IsSuccess)
                {
                    sw.Stop();
                    sw.Restart();

                    if (cancellationToken.IsCancellationRequested)
                        return;

                    // The success value is a tuple: Item1 is the view model, and Item2 is the
                    // timed track of (coordinate, time, value), which is used here only by
                    // SaveState.
                    var tuple = ((Result<Tuple<MeteogramViewModel, IEnumerable<Tuple<Coordinate, DateTime, double>>>, MeteogramCreationError>.Success)result).Item;
                    var meteogramVM = tuple.Item1;
                    var track = tuple.Item2;

                    if (meteogramView == null)
                        PreloadMeteogramView();

                    // The field is read inside each queued action rather than captured as a local,
                    // so both actions work on whatever page meteogramView holds when they run.
                    Device.BeginInvokeOnMainThread(() => {
                        meteogramView.AssignVM(meteogramVM);
                    });

                    sw.Stop();

                    if (cancellationToken.IsCancellationRequested)
                        return;

                    Device.BeginInvokeOnMainThread(() => {

                        if (!App.IsBackgrounded)
                        {
                            sw.Restart();
                            meteogramVM.Settings = Resolver.Resolve<ISettings>();

                            Application.Current.MainPage.Navigation.PushAsync(meteogramView);
                            App.ChangeLogo(true);
                            sw.Stop();
                        }
                        else
                        {
                            // meteogramVM.Weather supplies the entries here, while points are the
                            // caller's original route points.
                            SaveState(points, meteogramVM.Weather, appState.CurrentSpeed, appState.Premium, track);
                        }
                    });
                }
                else {

                    var fail = ((Result<Tuple<MeteogramViewModel, IEnumerable<Tuple<Coordinate, DateTime, double>>>, MeteogramCreationError>.Failure)result).Item;

                    // IsTooLong gives the too-long alert and IsTooShort the too-short alert; any
                    // other creation error falls through to the timeout alert.
                    if (fail.IsTooLong)
                        NavigationFailedDueToTooLongPath();
                    else if (fail.IsTooShort)
                        NavigationFailedDueToTooShortPath();
                    else
                        NavigationFailedDueToTimeout();
                }
            }, cancellationToken);
        }

        /// <summary>
        /// Shows the weather meteogram for one location. A fresh PointMeteogram page is built and
        /// pushed each time, with no shared view and no background check, so the push also happens
        /// while the app is in the background.
        /// </summary>
        public Task NavigateToPointMeteogramView(Coordinate location, AppState appState, string savedName, CancellationToken cancellationToken)
        {
            return Task.Run(() => {

                if (cancellationToken.IsCancellationRequested)
                    return;

                // The provider wraps one pooled client's GetStringAsync, and the builder is given
                // the current local time.
                var entriesResult = PointMeteogramUIBuilder.buildFor(
                    new Coordinate(location.Latitude, location.Longitude),
                    appState.TempUnit,
                    appState.WindSpeedUnit,
                    WorldWeatherOnlineAPI.createProviderForOnePlace(SettingsRepository.getLanguage(""), httpClientPool.Get().GetStringAsync),
                    DateTime.Now);

                if (entriesResult.IsFailure)
                {
                    if (cancellationToken.IsCancellationRequested)
                        return;

                    // A timeout error gets the timeout alert; every other error case gets the
                    // generic failure alert.
                    if (((Result<List<PointWeatherEntryForUI>, WorldWeatherOnlineAPI.Error>.Failure)entriesResult).Item.IsTimeout)
                        NavigationFailedDueToTimeout();
                    else
                        NavigationFailedDueToUnknownError();
                }
                else
                {
                    if (cancellationToken.IsCancellationRequested)
                        return;

                    var nameOption = string.IsNullOrEmpty(savedName) ? FSharpOption<string>.None : FSharpOption<string>.Some(savedName);

                    Device.BeginInvokeOnMainThread(() => {
                        // Created inside the queued action, so the view model and the page are
                        // both constructed on the UI thread.
                        var localizedViewModel = new PointMeteogramViewModel(
                            ((Result<List<PointWeatherEntryForUI>, WorldWeatherOnlineAPI.Error>.Success)entriesResult).Item,
                            new Coordinate(location.Latitude, location.Longitude),
                            appState.TempUnit,
                            appState.WindSpeedUnit,
                            appState.Name,
                            nameOption,
                            appState.Premium);

                        localizedViewModel.Settings = Resolver.Resolve<ISettings>();
                        var view = new PointMeteogram(localizedViewModel);

                        Application.Current.MainPage.Navigation.PushAsync(view);
                        App.ChangeLogo(true);
                    });

                }
            }, cancellationToken);
        }

        /// <summary>
        /// Uses the same fetch and error handling as NavigateToPointMeteogramView, but awaits the
        /// push and then trims the navigation stack.
        /// </summary>
        public Task NavigateToPointMeteogramView_iOS(Coordinate location, AppState appState, string savedName, CancellationToken cancellationToken)
        {
            return Task.Run(() =>
            {
                if (cancellationToken.IsCancellationRequested)
                    return;

                var entriesResult = PointMeteogramUIBuilder.buildFor(
                    new Coordinate(location.Latitude, location.Longitude),
                    appState.TempUnit,
                    appState.WindSpeedUnit,
                    WorldWeatherOnlineAPI.createProviderForOnePlace(SettingsRepository.getLanguage(""), httpClientPool.Get().GetStringAsync),
                    DateTime.Now);

                if (entriesResult.IsFailure)
                {
                    if (cancellationToken.IsCancellationRequested)
                        return;

                    if (((Result<List<PointWeatherEntryForUI>, WorldWeatherOnlineAPI.Error>.Failure)entriesResult).Item.IsTimeout)
                        NavigationFailedDueToTimeout();
                    else
                        NavigationFailedDueToUnknownError();
                }
                else
                {
                    if (cancellationToken.IsCancellationRequested)
                        return;

                    var nameOption = string.IsNullOrEmpty(savedName) ? FSharpOption<string>.None : FSharpOption<string>.Some(savedName);

                    // The queued action is async so the stack is trimmed only after the push has
                    // completed.
                    Device.BeginInvokeOnMainThread(async () => {

                        var localizedViewModel = new PointMeteogramViewModel(
                            ((Result<List<PointWeatherEntryForUI>, WorldWeatherOnlineAPI.Error>.Success)entriesResult).Item,
                            new Coordinate(location.Latitude, location.Longitude),
                            appState.TempUnit,
                            appState.WindSpeedUnit,
                            appState.Name,
                            nameOption,
                            appState.Premium);

                        localizedViewModel.Settings = Resolver.Resolve<ISettings>();
                        var view = new PointMeteogram(localizedViewModel);
                        await Application.Current.MainPage.Navigation.PushAsync(view);

                        // Example: with a stack of [first, second, new] the count is 3, so the
                        // page at index 1 is removed, leaving [first, new]; with only two pages
                        // nothing is removed.
                        if (Application.Current.MainPage.Navigation.NavigationStack.Count > 2)
                        {
                            Application.Current.MainPage.Navigation.RemovePage(Application.Current.MainPage.Navigation.NavigationStack[1]);
                        }

                        App.ChangeLogo(true);
                    });

                }
            }, cancellationToken);
        }

        /// <summary>
        /// iOS counterpart of NavigateToMeteogramViewWithoutBuildingPath. It fetches weather and
        /// builds the view model the same way, but uses the meteogramView field directly, awaits
        /// the push, recovers from a failed push with a new page and then trims the navigation
        /// stack.
        /// </summary>
        public Task NavigateToMeteogramViewWithoutBuildingPath_iOS(IEnumerable<Tuple<Coordinate, DateTime, double>> timedPoints, AppState appState, string savedName, RoadPath roadPath, CancellationToken cancellationToken)
        {
            return Task.Run(() => {

                if (cancellationToken.IsCancellationRequested)
                    return;

                var weatherEntries = TrackMeteogramUIBuilder.buildFor(
                    appState.TempUnit,
                    appState.WindSpeedUnit,
                    appState.SpeedUnit,
                    timedPoints,
                    WorldWeatherOnlineAPI.createProviderForMultiple(
                    SettingsRepository.getLanguage(""),
                    async (y) =>
                    {
                        return await (await httpClientPool.Get().PostAsync("https://api.worldweatheronline.com/premium/v1/weather.ashx", new FormUrlEncodedContent(y.Select(t => new KeyValuePair<string, string>(t.Item1, t.Item2))))).Content.ReadAsStringAsync();
                    },
                    async x =>
                    {
                        return await (await httpClientPool.Get().GetAsync(x)).Content.ReadAsStringAsync();
                    }));

                if (weatherEntries.IsSuccess)
                {
                    var settings = Resolver.Resolve<ISettings>();
                    var nameOption = string.IsNullOrEmpty(savedName) ? FSharpOption<string>.None : FSharpOption<string>.Some(savedName);

                    var path = (DalleNo.SharedKernel.RoadPath.Path)roadPath;

                    var points = new List<Coordinate>();

                    if (timedPoints is DalleNo.SharedKernel.RoadPath.Path)
                    {
                        var timedPath = (DalleNo.SharedKernel.RoadPath.Path)timedPoints;

                        points = timedPath.Item1.Select(
                            triple =>
                            new Coordinate(
                                triple.Item1.Latitude,
                                triple.Item1.Longitude
                            )).ToList();
                    }
                    else
                    {

                        points = timedPoints.Select(
                            triple =>
                            new Coordinate(
                                triple.Item1.Latitude,
                                triple.Item1.Longitude
                            )).ToList();

                    }

                    var vm = new MeteogramViewModel(
                        path,
                        ((Result<List<WeatherEntryForUI>, WorldWeatherOnlineAPI.Error>.Success)weatherEntries).Item,
                        points,
                        appState,
                        nameOption,
                        FSharpOption<IEnumerable<Coordinate>>.Some(path.Item1.Select(
                            triple => new Coordinate(
                                triple.Item1.Latitude,
                                triple.Item1.Longitude
                            )
                        )));

                    // Makes sure the shared page exists before the queued actions below read the
                    // field.
                    if (meteogramView == null)
                        PreloadMeteogramView();

                    if (cancellationToken.IsCancellationRequested)
                        return;

                    Device.BeginInvokeOnMainThread(() => {
                        meteogramView.AssignVM(vm);
                    });


                    if (cancellationToken.IsCancellationRequested)
                        return;

                    Device.BeginInvokeOnMainThread(async () => {

                        if (!App.IsBackgrounded)
                        {
                            vm.Settings = settings;

                            // If pushing the shared page throws, a new page replaces it in
                            // meteogramView, is given the view model and is pushed instead. An
                            // exception from this second push is not caught here.
                            try
                            {
                                await Application.Current.MainPage.Navigation.PushAsync(meteogramView);
                            }
                            catch (Exception)
                            {
                                PreloadMeteogramView();
                                Device.BeginInvokeOnMainThread(() => {
                                    meteogramView.AssignVM(vm);
                                });
                                await Application.Current.MainPage.Navigation.PushAsync(meteogramView);
                            }

                            // Same trimming as the point view: a stack of three or more pages
                            // drops the page at index 1.
                            if (Application.Current.MainPage.Navigation.NavigationStack.Count > 2)
                            {
                                Application.Current.MainPage.Navigation.RemovePage(Application.Current.MainPage.Navigation.NavigationStack[1]);
                            }

                            App.ChangeLogo(true);

                        }
                        else
                        {
                            SaveState(points, ((Result<List<WeatherEntryForUI>, WorldWeatherOnlineAPI.Error>.Success)weatherEntries).Item, appState.CurrentSpeed, appState.Premium, timedPoints);
                        }
                    });
                }
                else {
                    NavigationFailedDueToTimeout();
                }
            }, cancellationToken);
        }

        /// <summary>
        /// Hides the spinner on the UI thread and shows the load-error alert only in the
        /// foreground. Unlike the path-length handlers, it saves nothing when the app is
        /// backgrounded.
        /// </summary>
        static void NavigationFailedDueToTimeout()
        {
            var alert = Resolver.Resolve<IEntryPopupLoader>();

            Device.BeginInvokeOnMainThread(() => {

                Resolver.Resolve<ISpinnerService>().HideSpinner();

                if (!App.IsBackgrounded)
                {
                    var localize = Resolver.Resolve<ILocalize>();
                    alert.DisplayAlertTimeout(localize.GetString("MeteogramLoadErrorHeaderText"), localize.GetString("MeteogramLoadErrorBodyText"));
                }

            });
        }

        /// <summary>
        /// In the foreground this shows the too-long alert; in the background it records "TooLong"
        /// as the saved meteogram type instead.
        /// </summary>
        static void NavigationFailedDueToTooLongPath()
        {
            // The services are resolved on the calling thread; only the spinner and alert work
            // runs on the UI thread.
            var localize = Resolver.Resolve<ILocalize>();
            var alert = Resolver.Resolve<IEntryPopupLoader>();
            Device.BeginInvokeOnMainThread(() => {
                Resolver.Resolve<ISpinnerService>().HideSpinner();

                if (!App.IsBackgrounded)
                    alert.DisplayAlert(localize.GetString("TooLongHeader"), localize.GetString("TooLongBody"));
                else
                    MeteogramStateRepository.saveType("TooLong");
            });
        }

        /// <summary>
        /// Mirrors the too-long handler, with the too-short texts and the saved type "TooShort".
        /// </summary>
        static void NavigationFailedDueToTooShortPath()
        {
            var localize = Resolver.Resolve<ILocalize>();
            var alert = Resolver.Resolve<IEntryPopupLoader>();
            Device.BeginInvokeOnMainThread(() => {

                Resolver.Resolve<ISpinnerService>().HideSpinner();

                if (!App.IsBackgrounded)
                    alert.DisplayAlert(localize.GetString("TooShortHeader"), localize.GetString("TooShortBody"));
                else
                    MeteogramStateRepository.saveType("TooShort");
            });
        }

        /// <summary>
        /// Like the timeout: the spinner is hidden, and the alert shows only in the foreground.
        /// </summary>
        static void NavigationFailedDueToUnknownError()
        {
            var localize = Resolver.Resolve<ILocalize>();
            var alert = Resolver.Resolve<IEntryPopupLoader>();
            Device.BeginInvokeOnMainThread(() => {
                Resolver.Resolve<ISpinnerService>().HideSpinner();

                if (!App.IsBackgrounded)
                    alert.DisplayAlert(localize.GetString("MeteogramFailedHeader"), localize.GetString("MeteogramFailedBody"));
            });
        }

        /// <summary>
        /// Writes a backgrounded track meteogram to persistence: first the type "Meteogram", then
        /// the entries with the resolved settings, the points, speed, premium flag and the timed
        /// path.
        /// </summary>
        static void SaveState(List<Coordinate> points, List<WeatherEntryForUI> entries, double speed, bool premium, IEnumerable<Tuple<Coordinate, DateTime, double>> timedPoints)
        {
            MeteogramStateRepository.saveType("Meteogram");
            MeteogramStateRepository.saveMeteogramToPersistence(Resolver.Resolve<ISettings>(), entries);
            MeteogramStateRepository.saveMeteogramPointsToPersistence(points);
            // The cast truncates toward zero, so a speed of 57.9 is stored as 57.
            MeteogramStateRepository.saveMeteogramSpeedToPersistence((int)speed);
            // bool.ToString stores the flag as "True" or "False".
            SettingsRepository.savePremium(premium.ToString());

            MeteogramStateRepository.saveMeteogramPathToPersistence(timedPoints);
        }
    }
}
