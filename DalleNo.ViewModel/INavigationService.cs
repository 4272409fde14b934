/*
 * Navigation contract for opening meteogram views for a track, a single point or a prepared timed
 * route. Every navigate call takes the AppState, a location name and a noAdCancellationToken, and
 * returns a Task to await. PreloadMeteogramView prepares that view ahead of navigation.
 */
using DalleNo.SharedKernel;
using DalleNo.Meteogram;
using Microsoft.FSharp.Core;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace DalleNo.ViewModel
{
    [AllowNullLiteral]
    public interface INavigationService
    {
        void PreloadMeteogramView();
        /// <summary>
        /// Navigates with an already built view model passed as a plain object.
        /// </summary>
        Task NavigateToMeteogramViewWithVM(object meteogramVM);        
        Task NavigateToMeteogramView(System.Collections.Generic.List<Coordinate> trackViewModels, AppState appState, string locationName,
            CancellationToken noAdCancellationToken);
        Task NavigateToPointMeteogramView(Coordinate tappedLocation, AppState appState, string locationName,
            CancellationToken noAdCancellationToken);
        /// <summary>
        /// Takes tuples of coordinate, time and a double, plus a RoadPath, instead of the bare
        /// coordinate list that NavigateToMeteogramView receives.
        /// </summary>
        Task NavigateToMeteogramViewWithoutBuildingPath(IEnumerable<Tuple<Coordinate, DateTime, double>> timedDirectionViewModels,
            AppState appState, string locationName, RoadPath road, CancellationToken noAdCancellationToken);
        //iOS:
        Task NavigateToPointMeteogramView_iOS(Coordinate tappedLocation, AppState appState, string locationName,
            CancellationToken noAdCancellationToken);
        Task NavigateToMeteogramViewWithoutBuildingPath_iOS(IEnumerable<Tuple<Coordinate, DateTime, double>> timedDirectionViewModels,
            AppState appState, string locationName, RoadPath road, CancellationToken noAdCancellationToken);
    }
}
