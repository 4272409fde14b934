// Stand-in for Google Mobile Ads (Android.Gms.Ads), as AdmobInterstitial uses it: an interstitial loads (no ad server is
// asked; every load succeeds), shows once, and the user closes it at once. Like the SDK, it calls its listener back later,
// on the thread that asked (its SynchronizationContext), or at once where there is none.
using System;
using System.Threading;
using Android.Content;

namespace Android.Gms.Ads
{
    public static class MobileAds
    {
        public static void Initialize(Context context, string applicationCode) { }
    }

    public class AdRequest : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdListener : Java.Lang.Object
    {
        public virtual void OnAdLoaded() { }
        public virtual void OnAdFailedToLoad(int errorCode) { }
        public virtual void OnAdClosed() { }
    }

    public class InterstitialAd : Java.Lang.Object
    {
        public InterstitialAd(Context context) { }

        public string AdUnitId { get; set; }
        public AdListener AdListener { get; set; }
        public bool IsLoaded { get; private set; }
        public bool IsLoading { get; private set; }

        public void LoadAd(AdRequest adRequest)
        {
            IsLoading = true;
            Later(() => { IsLoading = false; IsLoaded = true; AdListener?.OnAdLoaded(); });
        }

        /// <summary>Shows the loaded ad, which is then closed; an ad not loaded is not shown.</summary>
        public void Show()
        {
            if (!IsLoaded) return;
            IsLoaded = false;
            Later(() => AdListener?.OnAdClosed());
        }

        static void Later(Action callback)
        {
            var context = SynchronizationContext.Current;
            if (context == null) callback(); else context.Post(_ => callback(), null);
        }
    }
}
