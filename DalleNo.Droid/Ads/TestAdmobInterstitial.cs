/*
 * A test variant that sends every interstitial request, whatever its type, to one fixed ad unit id
 * while reusing the base class's Show and PreloadAd. Because the class lists the interface again,
 * these explicit implementations replace the base methods for calls made through
 * IAdmobInterstitial. Calls made through the class type still reach the base versions.
 */
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using DalleNo.ViewModel;
using Java.Lang;

namespace DalleNo.Droid.Ads
{
	class TestAdmobInterstitial : AdmobInterstitial, ViewModel.IAdmobInterstitial
	{
		Task ViewModel.IAdmobInterstitial.DisplayTrackMeteogramAd(CancellationToken cancellationToken)
		{
			var source = new TaskCompletionSource<bool>();
			Show("ca-app-pub-3940256099942544/1033173712", source, cancellationToken);
            return source.Task;
		}

		Task ViewModel.IAdmobInterstitial.DisplayPointMeteogramAd(CancellationToken cancellationToken)
		{
			var source = new TaskCompletionSource<bool>();
			Show("ca-app-pub-3940256099942544/1033173712", source, cancellationToken);
            return source.Task;
        }

		Task ViewModel.IAdmobInterstitial.DisplayRefreshTrackMeteogramAd()
		{

			var source = new TaskCompletionSource<bool>();
			Show("ca-app-pub-3940256099942544/1033173712", source, CancellationToken.None);
            return source.Task;
		}

		Task ViewModel.IAdmobInterstitial.DisplayRefreshPointMeteogramAd()
		{

			var source = new TaskCompletionSource<bool>();
			Show("ca-app-pub-3940256099942544/1033173712", source, CancellationToken.None);
            return source.Task;
		}

		void ViewModel.IAdmobInterstitial.Preload(AdType adType)
		{
			// adType is ignored, so every preload uses the same unit.
			PreloadAd("ca-app-pub-3940256099942544/1033173712");
		}
    }
}
