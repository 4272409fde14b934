using LocalizeApp.String;
using DalleNo.ViewModel.UITransition;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using System.Text;
using Xamarin.Forms;
using XLabs.Ioc;
using DalleNo.SharedKernel;
using DalleNo.Subscriptions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using System.Collections.ObjectModel;
using System.Collections.Specialized;


namespace DalleNo.ViewModel.Dialogs
{
    public partial class SubscribeDialog : BaseViewModel
    {
        public SubscribeDialog()
            : base()
        {
        }

        private void RunContinuation()
        {
            // Copied into a local so the null check and the Invoke both use the same reference.
            var continuation = cont;
            if (continuation == null)
            {
                return;
            }
            // Invoked with null as its argument; the caller gets no result value through the
            // continuation.
            continuation.Value.Invoke(null);
        }

        public void registerBillingProducts(FSharpList<string> ids)
        {
            IInAppBilling iab = new InAppBilling();

            // Blocks the calling thread until the store returns the product list.
            var products = FSharpAsync.RunSynchronously(
                DalleNo.Subscriptions.Purchasing.getProducts(iab, ids), null, null);

            foreach (var x in products)
            {
                this.AvailableProducts.Add(x);
            }
        }

        public void buyProduct(ItemTappedEventArgs x)
        {
            if (x.Item == null)
            {
                return;
            }
            // Throws InvalidCastException if the tapped item is not a Product.
            var item = (DalleNo.Subscriptions.Product)x.Item;

            IInAppBilling iab = new DalleNo.Subscriptions.InAppBilling();

            Device.BeginInvokeOnMainThread(() =>
            {
                // The purchase runs synchronously inside the main-thread callback, so the UI
                // thread waits for the store.
                Result<Product, int> result = FSharpAsync.RunSynchronously(Purchasing.buy(iab, item), null, null);

                Action onResult;
                if (result.IsFailure)
                {
                    onResult = () =>
                    {
                        XLabs.Ioc.Resolver.Resolve<IUserExperienceLogger>().PurchaseCanceled();
                        // Popups are closed without being awaited, so the alert below can be shown
                        // before they are gone.
                        var popped = FSharpAsync.AwaitTask(Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync(true));
                        FSharpAsync.Start(popped, null);
                        var loader = XLabs.Ioc.Resolver.Resolve<IEntryPopupLoader>();
                        loader.DisplayAlert(this.localize.GetString("SubscriptionErrorHeaderText"), this.localize.GetString("SubscriptionErrorBodyText"));
                        RunContinuation();
                    };
                }
                else
                {
                    // Sent before the UI callback is queued, so subscribers hear of the purchase
                    // ahead of the success alert.
                    MessagingCenter.Send(new SubscriptionPurchasedMessage(), "Purchased");

                    onResult = () =>
                    {
                        XLabs.Ioc.Resolver.Resolve<IUserExperienceLogger>().PurchaseMade();
                        var popped = FSharpAsync.AwaitTask(Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync(true));
                        FSharpAsync.Start(popped, null);

                        var loader = XLabs.Ioc.Resolver.Resolve<IEntryPopupLoader>();
                        loader.DisplayAlert(this.localize.GetString("SubscriptionSuccessHeaderText"), this.localize.GetString("SubscriptionSuccessBodyText"));
                        RunContinuation();
                    };
                }

                // Queued as a second main-thread callback, so it runs after the current one
                // returns.
                Device.BeginInvokeOnMainThread(onResult);
            });
        }

        protected override void initialize()
        {
            AvailableProducts = new ObservableCollection<DalleNo.Subscriptions.Product>();
            // Any change to the product list re-evaluates whether CloseCommand can execute.
            AvailableProducts.CollectionChanged += closeCommand;

            base.initialize();
        }

        public void closeCommand(object sender, NotifyCollectionChangedEventArgs e)
        {
            if ((CloseCommand != null) && 
            (AvailableProducts != null && AvailableProducts.Count() > 1))
            {
                CloseCommand.ChangeCanExecute();
            }
        }
        
    }
}
