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
        private readonly INavigationService decoratee;
        private readonly IConnectivity connectivity;
        private readonly IEntryPopupLoader entryPopupLoader;
        private readonly ILocalize localize;

        public WithInternetConnectionCheck(INavigationService decoratee, IConnectivity connectivity, IEntryPopupLoader entryPopupLoader, ILocalize localize)
        {
            this.decoratee = decoratee;
            this.connectivity = connectivity;
            this.entryPopupLoader = entryPopupLoader;
            this.localize = localize;
        }

        public async Task NavigateToMeteogramView(List<Coordinate> value1, AppState value2, string value3, CancellationToken value4)
        {
            // Checked once at call time; a connection lost afterwards is left to the decoratee.
            if (connectivity.IsOnline())
                await decoratee.NavigateToMeteogramView(value1, value2, value3, value4);
            else
                Device.BeginInvokeOnMainThread(() =>
                {
                    // The spinner is hidden first; otherwise it would keep covering the screen
                    // behind the alert.
                    Resolver.Resolve<ISpinnerService>().HideSpinner();
                    entryPopupLoader.DisplayAlertAsync(localize.GetString("NoInternetConnectionHeader"), localize.GetString("NoInternetConnectionBody"));
                });
        }

        public async Task NavigateToMeteogramViewWithoutBuildingPath(IEnumerable<Tuple<Coordinate, DateTime, double>> value1, AppState value2, string value3, RoadPath value4, CancellationToken value5)
        {
            if (connectivity.IsOnline())
                await decoratee.NavigateToMeteogramViewWithoutBuildingPath(value1, value2, value3, value4, value5);
            else
                Device.BeginInvokeOnMainThread(() =>
                {
                    Resolver.Resolve<ISpinnerService>().HideSpinner();
                    entryPopupLoader.DisplayAlertAsync(localize.GetString("NoInternetConnectionHeader"), localize.GetString("NoInternetConnectionBody"));
                });
        }


        public async Task NavigateToMeteogramViewWithoutBuildingPath_i0S(IEnumerable<Tuple<Coordinate, DateTime, double>> value1, AppState value2, string value3, RoadPath value4, CancellationToken value5)
        {
            if (connectivity.IsOnline())
                await decoratee.NavigateToMeteogramViewWithoutBuildingPath_i0S(value1, value2, value3, value4, value5);
            else
                Device.BeginInvokeOnMainThread(() =>
                {
                    Resolver.Resolve<ISpinnerService>().HideSpinner();
                    entryPopupLoader.DisplayAlertAsync(localize.GetString("NoInternetConnectionHeader"), localize.GetString("NoInternetConnectionBody"));
                });
        }

        public async Task NavigateToMeteogramViewWithVM(object value)
        {
            if (connectivity.IsOnline())
                await decoratee.NavigateToMeteogramViewWithVM(value);
            else
                Device.BeginInvokeOnMainThread(() =>
                {
                    Resolver.Resolve<ISpinnerService>().HideSpinner();
                    entryPopupLoader.DisplayAlertAsync(localize.GetString("NoInternetConnectionHeader"), localize.GetString("NoInternetConnectionBody"));
                });
        }

        public async Task NavigateToPointMeteogramView(Coordinate value1, AppState value2, string value3, CancellationToken value4)
        {
            if (connectivity.IsOnline())
                await decoratee.NavigateToPointMeteogramView(value1, value2, value3, value4);
            else
                Device.BeginInvokeOnMainThread(() =>
                {
                    Resolver.Resolve<ISpinnerService>().HideSpinner();
                    entryPopupLoader.DisplayAlertAsync(localize.GetString("NoInternetConnectionHeader"), localize.GetString("NoInternetConnectionBody"));
                });
        }

        public async Task NavigateToPointMeteogramView_iOS(Coordinate value1, AppState value2, string value3, CancellationToken value4)
        {
            if (connectivity.IsOnline())
                await decoratee.NavigateToPointMeteogramView_iOS(value1, value2, value3, value4);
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
            decoratee.PreloadMeteogramView();
        }
    }
}
