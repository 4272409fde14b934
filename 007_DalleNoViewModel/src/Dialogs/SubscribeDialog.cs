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
namespace DalleNo.ViewModel.Dialogs
{
    public class SubscribeDialog : PopupPage
    {
        internal ListView productsListView;

        internal Label labelText;

        internal ILocalize localize;

        internal FSharpOption<FSharpFunc<Unit, Unit>> cont;

        protected override void OnAppearing()
        {
            SubscribeDialog dialog = this;

            // Keep an existing source so reappearing does not replace the collection the list is
            // bound to.
            if (@productsListView.ItemsSource == null)
            {
                @productsListView.ItemsSource = dialog.AvailableProducts;
            }

            // Products are reloaded on every appearance, not only the first.
            this.getInventory();
        }

        protected override void OnDisappearing()
        {
            // The callback stays set after it runs, so each later disappearance invokes it again.
            FSharpOption<FSharpFunc<Unit, Unit>> forget = @cont;

            if (forget != null)
            {
                FSharpOption<FSharpFunc<Unit, Unit>> callback = forget;

                // An option that is not null always holds a value; F# represents None as null
                // here.
                callback.Value.Invoke(null);
            }
        }

        public void InvalidateTextResources()
        {
            SubscribeDialog dialog = this;

            dialog.FindByName<Label>("headerText").Text = Resolver.Resolve<ILocalize>().GetString("ChooseSubscription");
            dialog.labelText.Text = Resolver.Resolve<ILocalize>().GetString("SubscriptionLegalInfo");
        }

        public ObservableCollection<Product> AvailableProducts { get; set; }

        internal void getInventory()
        {
            IInAppBilling inAppBilling = Resolver.Resolve<IInAppBilling>();


            // Product ids differ by platform: any platform other than iOS gets the first list, so
            // a new platform would silently query those ids.
            FSharpList<string> products = !string.Equals(Device.RuntimePlatform, "iOS") ? ListModule.OfArray(new string[] { "subskrypcja.miesiac", "subskrypcja.rok" }) : ListModule.OfArray(new string[] { "com.dalleno.dalleno.premium.year", "com.dalleno.dalleno.premium" });



            FSharpAsync<Unit> loadingInventory = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>(new SubscribeDialogHelpers.LoadProductsWorkflow(this, inAppBilling, products));

            // Start returns at once; loading and purchase finish later on the async workflow.
            FSharpAsync.Start(loadingInventory, null);
        }

        internal void buyProduct(Xamarin.Forms.ItemTappedEventArgs x)
        {
            IInAppBilling inAppBilling = Resolver.Resolve<IInAppBilling>();

            IUserExperienceLogger userExperienceLogger = Resolver.Resolve<IUserExperienceLogger>();

            // The choice is logged before the purchase starts, so it is recorded even when buying
            // fails.
            userExperienceLogger.SubscriptionOptionSelected();


            // The cast throws if the tapped item is not a Product.
            Product product = (Product)x.Item;
            FSharpAsync<Unit> buyingProduct = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>(new SubscribeDialogHelpers.BuyProductWorkflow(this, inAppBilling, product));

            FSharpAsync.Start(buyingProduct, null);
        }
    }
}
