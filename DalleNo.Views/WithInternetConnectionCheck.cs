/*
 * Wraps another navigation service so that each meteogram navigation goes ahead only if a
 * connectivity check passes at the moment of the call. When online, the call and its arguments,
 * including any cancellation token, are forwarded unchanged and awaited. When offline, UI work is
 * queued on the main thread: the spinner, resolved from the XLabs container, is hidden and a
 * localized alert is shown. The offline branch returns once that work is queued, so callers get a
 * completed task with no navigation and no exception. Preloading is forwarded without a check.
 */
using DalleNo.SharedKernel;
using DalleNo.SharedKernel.Generic;
using DalleNo.ViewModel;
using static DalleNo.ViewModel.MeteogramViewModel;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using XLabs.Ioc;
using Xamarin.Forms;

namespace DalleNo.Views
{
    /// <summary>
    /// Decorator over INavigationService: each navigation runs only when online, otherwise the
    /// spinner is hidden and a no-internet alert is shown. Add new interface members here with the
    /// same check.
    /// </summary>
    public class WithInternetConnectionCheck : INavigationService
    {
        /// <summary>
        /// The wrapped service that does the real navigation. It receives navigation calls only
        /// when the connectivity check passes.
        /// </summary>
        private readonly INavigationService decoratee;
        private readonly IConnectivity connectivity;
        private readonly IEntryPopupLoader entryPopupLoader;
        private readonly ILocalize localize;

        /// <summary>
        /// Stores the four collaborators as given. None is checked for null, so a null one fails
        /// only when it is first used.
        /// </summary>
        public WithInternetConnectionCheck(INavigationService decoratee, IConnectivity connectivity, IEntryPopupLoader entryPopupLoader, ILocalize localize)
        {
            this.decoratee = decoratee;
            this.connectivity = connectivity;
            this.entryPopupLoader = entryPopupLoader;
            this.localize = localize;
        }

        /// <summary>
        /// When offline, the points, state, saved name and token are dropped, and the caller sees
        /// only the alert.
        /// </summary>
        public async Task NavigateToMeteogramView(List<Coordinate> points, AppState appState, string savedName, CancellationToken cancellationToken)
        {
            // Checked once at call time; a connection lost afterwards is left to the decoratee.
            if (connectivity.IsOnline())
                await decoratee.NavigateToMeteogramView(points, appState, savedName, cancellationToken);
            else
                Device.BeginInvokeOnMainThread(() =>
                {
                    // The spinner is hidden first; otherwise it would keep covering the screen
                    // behind the alert.
                    Resolver.Resolve<ISpinnerService>().HideSpinner();
                    // Header and body are looked up by resource key, so renaming either key in the
                    // resources must be matched in all six navigation methods here.
                    entryPopupLoader.DisplayAlertAsync(localize.GetString("NoInternetConnectionHeader"), localize.GetString("NoInternetConnectionBody"));
                });
        }

        /// <summary>
        /// Takes points that already carry a time and a value, plus a prebuilt road path. Both are
        /// forwarded untouched.
        /// </summary>
        public async Task NavigateToMeteogramViewWithoutBuildingPath(IEnumerable<Tuple<Coordinate, DateTime, double>> timedPoints, AppState appState, string savedName, RoadPath roadPath, CancellationToken cancellationToken)
        {
            // This is the same online check as in the other navigation methods, so a change to the
            // offline handling has to be repeated in each copy.
            if (connectivity.IsOnline())
                await decoratee.NavigateToMeteogramViewWithoutBuildingPath(timedPoints, appState, savedName, roadPath, cancellationToken);
            else
                Device.BeginInvokeOnMainThread(() =>
                {
                    Resolver.Resolve<ISpinnerService>().HideSpinner();
                    entryPopupLoader.DisplayAlertAsync(localize.GetString("NoInternetConnectionHeader"), localize.GetString("NoInternetConnectionBody"));
                });
        }


        /// <summary>
        /// The iOS variant uses the same offline handling as the method above and leaves any
        /// platform difference to the decoratee.
        /// </summary>
        public async Task NavigateToMeteogramViewWithoutBuildingPath_iOS(IEnumerable<Tuple<Coordinate, DateTime, double>> timedPoints, AppState appState, string savedName, RoadPath roadPath, CancellationToken cancellationToken)
        {
            if (connectivity.IsOnline())
                await decoratee.NavigateToMeteogramViewWithoutBuildingPath_iOS(timedPoints, appState, savedName, roadPath, cancellationToken);
            else
                Device.BeginInvokeOnMainThread(() =>
                {
                    Resolver.Resolve<ISpinnerService>().HideSpinner();
                    entryPopupLoader.DisplayAlertAsync(localize.GetString("NoInternetConnectionHeader"), localize.GetString("NoInternetConnectionBody"));
                });
        }

        /// <summary>
        /// The view model is typed as object and passed on as is. Unlike the other methods, this
        /// call carries no cancellation token.
        /// </summary>
        public async Task NavigateToMeteogramViewWithVM(object meteogramVM)
        {
            if (connectivity.IsOnline())
                await decoratee.NavigateToMeteogramViewWithVM(meteogramVM);
            else
                Device.BeginInvokeOnMainThread(() =>
                {
                    Resolver.Resolve<ISpinnerService>().HideSpinner();
                    entryPopupLoader.DisplayAlertAsync(localize.GetString("NoInternetConnectionHeader"), localize.GetString("NoInternetConnectionBody"));
                });
        }

        /// <summary>
        /// Single-location counterpart of the path navigation. When offline, the location and token
        /// are simply dropped.
        /// </summary>
        public async Task NavigateToPointMeteogramView(Coordinate location, AppState appState, string savedName, CancellationToken cancellationToken)
        {
            if (connectivity.IsOnline())
                await decoratee.NavigateToPointMeteogramView(location, appState, savedName, cancellationToken);
            else
                Device.BeginInvokeOnMainThread(() =>
                {
                    Resolver.Resolve<ISpinnerService>().HideSpinner();
                    entryPopupLoader.DisplayAlertAsync(localize.GetString("NoInternetConnectionHeader"), localize.GetString("NoInternetConnectionBody"));
                });
        }

        public async Task NavigateToPointMeteogramView_iOS(Coordinate location, AppState appState, string savedName, CancellationToken cancellationToken)
        {
            if (connectivity.IsOnline())
                await decoratee.NavigateToPointMeteogramView_iOS(location, appState, savedName, cancellationToken);
            else
                Device.BeginInvokeOnMainThread(() =>
                {
                    Resolver.Resolve<ISpinnerService>().HideSpinner();
                    entryPopupLoader.DisplayAlertAsync(localize.GetString("NoInternetConnectionHeader"), localize.GetString("NoInternetConnectionBody"));
                });
        }

        /// <summary>
        /// Preloading needs no network, so it is passed through unchecked.
        /// </summary>
        public void PreloadMeteogramView()
        {
            // Any exception thrown by the decoratee here reaches the caller directly, since there
            // is no offline branch.
            decoratee.PreloadMeteogramView();
        }
    }
}
