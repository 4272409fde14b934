// Stand-in for the in-app billing component (Xamarin.InAppBilling) over Google Play billing, as BillingService uses it, and
// for its Utilities.Security. The store answers unpaid: this user owns nothing, and the purchase screen is closed without
// buying (its activity gets Result.Canceled, so the handler reports the user cancelled). Only a test's own call to PlayStore
// changes that.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;

namespace Xamarin.InAppBilling.Utilities
{
    public static class Security
    {
        /// <summary>Would join the fragments in the given order; this stand-in decodes nothing and gives an empty string.</summary>
        public static string Unify(string[] element, int[] segments) => string.Empty;
    }
}

namespace Xamarin.InAppBilling
{
    public sealed class Product
    {
        public Product(string productId, string type, string title, string description, string price)
        { ProductId = productId; Type = type; Title = title; Description = description; Price = price; }
        public string ProductId { get; }
        public string Type { get; }
        public string Title { get; }
        public string Description { get; }
        public string Price { get; }
    }

    public sealed class Purchase
    {
        public Purchase(string orderId, string packageName, string productId, string type, int purchaseState, long purchaseTime, string purchaseToken, string developerPayload)
        {
            OrderId = orderId; PackageName = packageName; ProductId = productId; Type = type; PurchaseState = purchaseState;
            PurchaseTime = purchaseTime; PurchaseToken = purchaseToken; DeveloperPayload = developerPayload;
        }
        public string OrderId { get; }
        public string PackageName { get; }
        public string ProductId { get; }
        public string Type { get; }
        /// <summary>0 purchased, 1 cancelled.</summary>
        public int PurchaseState { get; }
        /// <summary>Milliseconds since 1970 (UTC).</summary>
        public long PurchaseTime { get; }
        public string PurchaseToken { get; }
        public string DeveloperPayload { get; }
    }

    /// <summary>The store's side for this user: what they own, and whether they pay on the purchase screen. Unpaid, unless a
    /// test says otherwise (Own, UserPays and Reset are for tests only).</summary>
    public static class PlayStore
    {
        static readonly List<Purchase> owned = new List<Purchase>();
        public static IReadOnlyList<Purchase> Owned { get { lock (owned) return owned.ToList(); } }
        public static bool UserPays { get; set; }
        public static void Own(Purchase purchase) { lock (owned) owned.Add(purchase); }
        public static void Reset() { lock (owned) owned.Clear(); UserPays = false; }
    }

    /// <summary>A connection to the store for one activity: Connect makes BillingHandler ready and raises OnConnected.</summary>
    public sealed class InAppBillingServiceConnection
    {
        readonly Activity activity;
        public InAppBillingServiceConnection(Activity activity, string publicKey) { this.activity = activity; }

        public event Action OnConnected;
        /// <summary>The store is always reachable here, so no error is raised.</summary>
        public event Action<int, string> OnInAppBillingError { add { } remove { } }
        public BillingHandler BillingHandler { get; private set; }

        public void Connect()
        {
            BillingHandler = new BillingHandler(activity);
            OnConnected?.Invoke();
        }

        public void Disconnect() => BillingHandler = null;
    }

    public sealed class BillingHandler
    {
        /// <summary>The request code of the purchase screen, which comes back to the activity's OnActivityResult.</summary>
        public const int PurchaseRequestCode = 1001;
        readonly Activity activity;
        (string productId, string type, string payload) pending;
        internal BillingHandler(Activity activity) { this.activity = activity; }

        /// <summary>Response code (0), the purchase, its data and signature.</summary>
        public event Action<int, Purchase, string, string> OnProductPurchased;
        public event Action OnUserCanceled;
        /// <summary>A purchase that could not be taken, or a purchase screen that could not open (response code, product
        /// id): neither happens here.</summary>
        public event Action<int, string> OnProductPurchasedError { add { } remove { } }
        public event Action<int, string> BuyProductError { add { } remove { } }

        /// <summary>Every product asked for is on sale; the store tells its id and type only.</summary>
        public Task<IList<Product>> QueryInventoryAsync(IList<string> skuList, string itemType) =>
            Task.FromResult<IList<Product>>(skuList.Select(id => new Product(id, itemType, id, "", "")).ToList());

        public IList<Purchase> GetPurchases(string itemType) => PlayStore.Owned.Where(p => p.Type == itemType).ToList();

        /// <summary>Opens the store's purchase screen. Its result goes to the activity's OnActivityResult, which hands it to
        /// HandleActivityResult; the screen here answers at once, on the calling thread (which may be waiting for it).</summary>
        public void BuyProduct(string productId, string itemType, string developerPayload)
        {
            pending = (productId, itemType, developerPayload);
            activity.PerformActivityResult(PurchaseRequestCode, PlayStore.UserPays ? Result.Ok : Result.Canceled, null);
        }

        /// <summary>The purchase screen's result: bought (the purchase is then owned) or cancelled by the user.</summary>
        public void HandleActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (requestCode != PurchaseRequestCode || pending.productId == null) return;
            var (productId, type, payload) = pending;
            pending = default;
            if (resultCode != Result.Ok) { OnUserCanceled?.Invoke(); return; }
            var purchase = new Purchase(Guid.NewGuid().ToString("N"), activity.PackageName, productId, type, 0,
                DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), Guid.NewGuid().ToString("N"), payload);
            PlayStore.Own(purchase);
            OnProductPurchased?.Invoke(0, purchase, null, null);
        }
    }
}
