/*
 * Contract for interstitial ads shown before track or point meteograms, with cancellable first
 * displays and separate refresh displays.
 */
using System.Threading;
using System.Threading.Tasks;
using Microsoft.FSharp.Core;
using DalleNo.Meteogram;

namespace DalleNo.ViewModel
{
    [AllowNullLiteral]
    public interface IAdmobInterstitial
    {
        /// <summary>
        /// Loads the ad for the given AdType ahead of display.
        /// </summary>
        void Preload(AdType adType);
        Task DisplayTrackMeteogramAd(CancellationToken cts);
        Task DisplayPointMeteogramAd(CancellationToken cts);
        Task DisplayRefreshTrackMeteogramAd();
        Task DisplayRefreshPointMeteogramAd();
    }
}
