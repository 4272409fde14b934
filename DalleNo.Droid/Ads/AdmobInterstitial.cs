/*
 * Shows AdMob interstitial ads and reports the outcome through a TaskCompletionSource: true when
 * the ad is closed, false when it fails to load or the token is cancelled. Preload starts loading
 * an ad into the single _ad field. Show either attaches a listener to that preloaded ad or creates
 * and loads a new one, then clears _ad, so each Show needs a fresh Preload before it can reuse
 * anything. InterstitialAdListener carries the ad, the completion source and the token between the
 * SDK callbacks.
 */
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Gms.Ads;
using DalleNo.ViewModel;

namespace DalleNo.Droid.Ads
{
	class AdmobInterstitial : ViewModel.IAdmobInterstitial
	{
		/// <summary>
		/// The only slot for a preloaded ad; Preload overwrites it and Show sets it to null after
		/// every call.
		/// </summary>
		InterstitialAd _ad;


		public void Show(string adUnit, TaskCompletionSource<bool> tcs, CancellationToken cancellationToken)
		{

			// A preloaded ad with no listener yet is reused, unless its load has failed. Calling
			// OnAdLoaded by hand shows it right away if loading has already finished. Otherwise
			// the real load callback shows it later.
			if (_ad != null && _ad.AdListener == null && (_ad.IsLoaded || _ad.IsLoading))
			{
				var listener = new InterstitialAdListener(_ad, tcs, cancellationToken);
				_ad.AdListener = listener;
				listener.OnAdLoaded();


			}
			else
			{
			
				var context = Application.Context;
				_ad = new InterstitialAd(context);

				_ad.AdUnitId = adUnit;
		
				var listener = new InterstitialAdListener(_ad, tcs, cancellationToken);
				// Runs before LoadAd is called, so IsLoaded is still false and this only acts when
				// the token is already cancelled; the SDK's own OnAdLoaded callback shows the ad
				// later.
				listener.OnAdLoaded();
				_ad.AdListener = listener;

				var requestbuilder = new AdRequest.Builder();

				_ad.LoadAd(requestbuilder.Build());

			}

			// Runs on both branches, so a preloaded ad is used at most once.
			_ad = null;


		}

		public void Preload(AdType adType)
		{
			// Point maps to the id ending in 1, track to 2 and refresh point to 3; anything else,
			// including refresh track, maps to 4. These match the ids the Display methods pass to
			// Show.
			var adunit = adType.IsPointMeteogram ? "ca-app-pub-0000000000000000/0000000001"
									: adType.IsTrackMeteogram ? "ca-app-pub-0000000000000000/0000000002"
									: adType.IsRefreshPointMeteogram ? "ca-app-pub-0000000000000000/0000000003"
									: "ca-app-pub-0000000000000000/0000000004";
			PreloadAd(adunit);

		}

      
        public Task DisplayTrackMeteogramAd(CancellationToken cancellationToken)
		{
			var source = new TaskCompletionSource<bool>();
			Show("ca-app-pub-0000000000000000/0000000002", source, cancellationToken);
			return source.Task;
		}



		public Task DisplayPointMeteogramAd(CancellationToken cancellationToken)
		{

			var source = new TaskCompletionSource<bool>();
			Show("ca-app-pub-0000000000000000/0000000001", source, cancellationToken);
			return source.Task;
		}

		/// <summary>
		/// With CancellationToken.None, the returned task only completes on close or on a failed
		/// load.
		/// </summary>
		public Task DisplayRefreshTrackMeteogramAd()
		{

			var source = new TaskCompletionSource<bool>();
			Show("ca-app-pub-0000000000000000/0000000004", source, CancellationToken.None);
            return source.Task;
		}

		public Task DisplayRefreshPointMeteogramAd()
		{

			var source = new TaskCompletionSource<bool>();
			Show("ca-app-pub-0000000000000000/0000000003", source, CancellationToken.None);
            return source.Task;
		}


		protected void PreloadAd(string adUnit)
		{
			var context = Application.Context;
			_ad = new InterstitialAd(context)
			{
				AdUnitId = adUnit
			};

			var requestbuilder = new AdRequest.Builder();

			_ad.LoadAd(requestbuilder.Build());
		}
	}

	/// <summary>
	/// Bridges SDK callbacks to the task: closing the ad completes it with true, and a failed load
	/// or a cancelled token completes it with false.
	/// </summary>
	public class InterstitialAdListener : AdListener
	{
		readonly InterstitialAd _ad;

		public bool CanBeShown { get; set; }
		readonly TaskCompletionSource<bool> tcs;
		readonly CancellationToken cancellationToken;

		public InterstitialAdListener(InterstitialAd ad, TaskCompletionSource<bool> tcs, CancellationToken cancellationToken)
		{
			_ad = ad;
            this.tcs = tcs;
			this.cancellationToken = cancellationToken;
		}

		public override void OnAdLoaded()
		{
			base.OnAdLoaded();

            // TrySetResult avoids a second SetResult, which would throw. Cancellation is only
            // checked when the ad finishes loading; a cancelled Show never shows the ad.
            if (cancellationToken.IsCancellationRequested)
            {
				tcs.TrySetResult(false);
                return;
            }

			if (_ad.IsLoaded)
			{
				_ad.Show();
			}
			
         
		}

		public override void OnAdFailedToLoad(int errorCode)
		{
			base.OnAdFailedToLoad(errorCode);

			// The IsCompleted guard keeps SetResult from throwing when the task was already
			// completed, for example by a cancelled OnAdLoaded.
			if(tcs != null && !tcs.Task.IsCompleted)
			tcs?.SetResult(false);
		}

		public override void OnAdClosed()
		{
			base.OnAdClosed();

            if (tcs != null && !tcs.Task.IsCompleted)
                tcs?.SetResult(true);
		}
	}
}
