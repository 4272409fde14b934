using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using DalleNo.Subscriptions;
using DalleNo.ViewModel;
using Microsoft.FSharp.Core;
using Xamarin.Forms;
using Xamarin.InAppBilling;
using XLabs.Ioc;
using Product = DalleNo.Subscriptions.Product;
using Purchase = DalleNo.Subscriptions.Purchase;

namespace DalleNo.Droid.Billing
{
    /// <summary>
    /// Google Play billing through the in-app billing component. Each Connect opens a new connection; a purchase ends
    /// when Play's purchase screen returns its result, which MainActivity.OnActivityResult hands to HandleActivityResult.
    /// </summary>
    public class BillingService : IInAppBilling
    {
        readonly Activity activity;
        readonly string publicKey;
        InAppBillingServiceConnection connection;
        TaskCompletionSource<int> purchase;

        public BillingService(Activity activity, string publicKey)
        {
            this.activity = activity;
            this.publicKey = publicKey;
        }

        public Task Connect()
        {
            var connected = new TaskCompletionSource<bool>();
            var opened = new InAppBillingServiceConnection(activity, publicKey);
            opened.OnConnected += () =>
            {
                // The purchase's result is Play's response code: 0 bought, 1 cancelled by the user, else an error.
                opened.BillingHandler.OnProductPurchased += (response, bought, purchaseData, signature) => purchase?.TrySetResult(response);
                opened.BillingHandler.OnUserCanceled += () => purchase?.TrySetResult(1);
                opened.BillingHandler.OnProductPurchasedError += (response, sku) => purchase?.TrySetResult(response);
                opened.BillingHandler.BuyProductError += (response, sku) => purchase?.TrySetResult(response);
                connected.TrySetResult(true);
            };
            opened.OnInAppBillingError += (error, message) => connected.TrySetException(new InvalidOperationException(message));
            connection = opened;
            opened.Connect();
            return connected.Task;
        }

        public async Task<IReadOnlyList<Product>> QueryInventory(IEnumerable<string> skus, string itemType)
        {
            var products = await connection.BillingHandler.QueryInventoryAsync(skus.ToList(), itemType);
            return products.Select(p => new Product(p.ProductId, p.Title, p.Description, p.Price, p.Type, default(DalleNo.SharedKernel.Color), p)).ToList();
        }

        public Task<int> BuyProduct(string productId, string itemType, object developerPayload)
        {
            purchase = new TaskCompletionSource<int>();
            connection.BillingHandler.BuyProduct(productId, itemType, developerPayload as string ?? string.Empty);
            return purchase.Task;
        }

        public Task<IReadOnlyList<Purchase>> GetPurchases(string itemType) => Task.Run<IReadOnlyList<Purchase>>(() =>
            connection.BillingHandler.GetPurchases(itemType)
                .Select(p => new Purchase(p.DeveloperPayload, p.OrderId, p.PackageName, p.ProductId, p.PurchaseState, p.PurchaseTime, p.PurchaseToken)).ToList());

        public void Disconnect() => connection?.Disconnect();

        /// <summary>
        /// Checks the store's subscriptions as the start-up check does: one paid for makes the app premium. The spinner
        /// the caller showed is hidden at the end.
        /// </summary>
        public void Restore() =>
            Evaluation.checkPurchases(this, FSharpOption<bool>.None,
                () => Device.BeginInvokeOnMainThread(() => MessagingCenter.Send(new SubscriptionPurchasedMessage(), "Purchased")), () => { })
            .ContinueWith(t => Device.BeginInvokeOnMainThread(() => Resolver.Resolve<ISpinnerService>().HideSpinner()));

        public void HandleActivityResult(int requestCode, Result resultCode, Intent data) =>
            connection?.BillingHandler?.HandleActivityResult(requestCode, resultCode, data);
    }
}
