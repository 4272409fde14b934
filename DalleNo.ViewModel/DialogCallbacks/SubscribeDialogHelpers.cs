using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using DalleNo.Subscriptions;
using DalleNo.ViewModel.Dialogs;
using Xamarin.Forms;

namespace DialogCallbacks
{
  /// <summary>
  /// The async bodies that SubscribeDialog starts: loading the products into the list and buying
  /// the tapped one.
  /// </summary>
  internal static class SubscribeDialogHelpers
  {
    internal sealed class LoadProductsWorkflow : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
      internal readonly SubscribeDialog dialog;
      internal readonly IInAppBilling billing;
      internal readonly FSharpList<string> ids;

      internal LoadProductsWorkflow(SubscribeDialog dialog, IInAppBilling billing, FSharpList<string> ids)
      {
        this.dialog = dialog;
        this.billing = billing;
        this.ids = ids;
      }

      public override FSharpAsync<Unit> Invoke(Unit unitVar)
      {
        FSharpAsyncBuilder builder = ExtraTopLevelOperators.DefaultAsyncBuilder;
        return builder.Bind(Purchasing.getProducts(billing, ids), FSharpFunc<IReadOnlyList<Product>, FSharpAsync<Unit>>.FromConverter(products =>
        {
          // The list is bound to AvailableProducts, so the products are added on the main thread.
          Device.BeginInvokeOnMainThread(() => { foreach (Product product in products) dialog.AvailableProducts.Add(product); });
          return builder.Zero();
        }));
      }
    }

    internal sealed class BuyProductWorkflow : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
      internal readonly SubscribeDialog dialog;
      internal readonly IInAppBilling billing;
      internal readonly Product product;

      internal BuyProductWorkflow(SubscribeDialog dialog, IInAppBilling billing, Product product)
      {
        this.dialog = dialog;
        this.billing = billing;
        this.product = product;
      }

      public override FSharpAsync<Unit> Invoke(Unit unitVar)
      {
        dialog.purchase(billing, product);
        return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
      }
    }
  }
}
