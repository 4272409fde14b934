/*
 * Shows a popup where the user picks a subscription, loads the platform's billing products into a
 * bound list and buys the one tapped. Loading and buying each start a delayed F# async workflow
 * built by SubscribeDialogHelpers. That code feeds back through registerBillingProducts and
 * purchase. The constructor must run initialize before anything reads AvailableProducts. The
 * optional callback cont runs whenever the dialog disappears and after a purchase attempt ends.
 */
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using DalleNo.Subscriptions;
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Text;
using Xamarin.Forms;
using DalleNo.SharedKernel.Generic;
using XLabs.Ioc;
using DialogCallbacks;
using Rg.Plugins.Popup.Services;
using System.Linq;
using DalleNo.SharedKernel;
using System.Collections.Specialized;
namespace DalleNo.ViewModel.Dialogs
{
    public partial class SubscribeDialog : PopupPage
    {
        internal ILocalize localize;

        /// <summary>
        /// Optional callback; null is the F# None, so it is skipped. Both OnDisappearing and
        /// RunContinuation invoke it when set.
        /// </summary>
        internal FSharpOption<FSharpFunc<Unit, Unit>> cont;

        protected override void OnAppearing()
        {
            SubscribeDialog dialog = this;

            // Binds only once; later appearances keep the same collection and only reload
            // inventory.
            if (@productsListView.ItemsSource == null)
            {
                @productsListView.ItemsSource = dialog.AvailableProducts;
            }

            // Runs on every appearance, so each showing starts a fresh inventory load.
            this.getInventory();
        }

        protected override void OnDisappearing()
        {
            FSharpOption<FSharpFunc<Unit, Unit>> forget = @cont;

            if (forget != null)
            {
                FSharpOption<FSharpFunc<Unit, Unit>> callback = forget;

                callback.Value.Invoke(null);
            }
        }

        public void InvalidateTextResources()
        {
            SubscribeDialog dialog = this;

            // The header label is looked up by its XAML name, while labelText uses the generated
            // field.
            dialog.FindByName<Label>("headerText").Text = Resolver.Resolve<ILocalize>().GetString("ChooseSubscription");
            dialog.labelText.Text = Resolver.Resolve<ILocalize>().GetString("SubscriptionLegalInfo");
        }

        public ObservableCollection<Product> AvailableProducts { get; set; }

        internal void getInventory()
        {
            IInAppBilling inAppBilling = Resolver.Resolve<IInAppBilling>();


            // string.Equals is ordinal and case-sensitive, so only exactly "iOS" gets the second
            // pair of ids; for example "Android" gets the first pair.
            FSharpList<string> products = !string.Equals(Device.RuntimePlatform, "iOS") ? ListModule.OfArray(new string[] { "subskrypcja.miesiac", "subskrypcja.rok" }) : ListModule.OfArray(new string[] { "com.dalleno.dalleno.premium.year", "com.dalleno.dalleno.premium" });



            // Delay wraps the helper so nothing runs until Start; passing null to Start means no
            // cancellation token.
            FSharpAsync<Unit> loadingInventory = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>(new SubscribeDialogHelpers.LoadProductsWorkflow(this, inAppBilling, products));

            FSharpAsync.Start(loadingInventory, null);
        }

        internal void buyProduct(Xamarin.Forms.ItemTappedEventArgs x)
        {
            IInAppBilling inAppBilling = Resolver.Resolve<IInAppBilling>();

            IUserExperienceLogger userExperienceLogger = Resolver.Resolve<IUserExperienceLogger>();

            userExperienceLogger.SubscriptionOptionSelected();


            // Throws InvalidCastException if the tapped item is not a Product.
            Product product = (Product)x.Item;
            FSharpAsync<Unit> buyingProduct = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>(new SubscribeDialogHelpers.BuyProductWorkflow(this, inAppBilling, product));

            FSharpAsync.Start(buyingProduct, null);
        }
    }
}

namespace DalleNo.ViewModel.Dialogs
{
    public partial class SubscribeDialog
    {
        public SubscribeDialog()
            : base()
        {
            // Must come first, since productsListView is created by the XAML load.
            InitializeComponent();
            localize = Resolver.Resolve<ILocalize>();
            productsListView.ItemTapped += (s, e) => buyProduct(e);
            // Creates AvailableProducts before OnAppearing binds it to the list.
            initialize();
            InvalidateTextResources();
        }

        public Command CloseCommand { get; set; }

        private void RunContinuation()
        {
            var continuation = cont;
            if (continuation == null)
            {
                return;
            }
            continuation.Value.Invoke(null);
        }

        public void registerBillingProducts(FSharpList<string> ids)
        {
            IInAppBilling iab = Resolver.Resolve<IInAppBilling>();

            // Blocks the calling thread until the product query completes.
            var products = FSharpAsync.RunSynchronously(
                DalleNo.Subscriptions.Purchasing.getProducts(iab, ids), null, null);

            foreach (var x in products)
            {
                // Each Add raises CollectionChanged, which drives closeCommand once per product.
                this.AvailableProducts.Add(x);
            }
        }

        internal void purchase(IInAppBilling iab, Product item)
        {
            // The purchase runs synchronously inside this main-thread callback.
            Device.BeginInvokeOnMainThread(() =>
            {
                Result<Product, int> result = FSharpAsync.RunSynchronously(Purchasing.buy(iab, item), null, null);

                Action onResult;
                if (result.IsFailure)
                {
                    onResult = () =>
                    {
                        XLabs.Ioc.Resolver.Resolve<IUserExperienceLogger>().PurchaseCanceled();
                        // Pops every open popup, this dialog included, animated; the async is
                        // started and not awaited.
                        var popped = FSharpAsync.AwaitTask(Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync(true));
                        FSharpAsync.Start(popped, null);
                        var loader = XLabs.Ioc.Resolver.Resolve<IEntryPopupLoader>();
                        loader.DisplayAlert(this.localize.GetString("SubscriptionErrorHeaderText"), this.localize.GetString("SubscriptionErrorBodyText"));
                        // Both outcomes end by invoking cont, if set.
                        RunContinuation();
                    };
                }
                else
                {
                    // Sent at once, before the success UI action queued below runs.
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

                // The chosen outcome action is posted as a separate main-thread callback after
                // this one returns.
                Device.BeginInvokeOnMainThread(onResult);
            });
        }

        void initialize()
        {
            AvailableProducts = new ObservableCollection<DalleNo.Subscriptions.Product>();
            // Ties command refreshes to changes in the product list.
            AvailableProducts.CollectionChanged += closeCommand;
        }

        public void closeCommand(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Refreshes only when a command is set and more than one product exists. The first Add
            // (count 1) does nothing, and the second (count 2) calls ChangeCanExecute.
            if ((CloseCommand != null) && 
            (AvailableProducts != null && AvailableProducts.Count() > 1))
            {
                CloseCommand.ChangeCanExecute();
            }
        }
        
    }
}
