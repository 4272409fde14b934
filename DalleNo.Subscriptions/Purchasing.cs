/*
 * Wraps an in-app billing service in F# async workflows that query subscription products or buy a
 * product. Each public function returns a delayed workflow, so the billing service is not touched
 * until the returned async is started. The steps are chained as continuation objects: connect,
 * then query or buy, then disconnect and return. Every continuation carries the same billing
 * instance and async builder forward. As a result, the instance that connects in the first step is
 * the one used and disconnected in the last.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace DalleNo.Subscriptions {
  using DalleNo.SharedKernel;
  /// <summary>
  /// Represents an API for working with application payments
  /// </summary>
  [CompilationMapping(SourceConstructFlags.Module)]
  public static class Purchasing {
    /// <summary>
    /// Retrieves a list of products from the store that match the specified product ids.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    public static FSharpAsync<IReadOnlyList<Product>> getProducts(IInAppBilling inAppBilling, IEnumerable<string> ids) {
      FSharpAsyncBuilder asyncBuilder = ExtraTopLevelOperators.DefaultAsyncBuilder;
      // Delay defers the whole chain, so each run of the returned async performs its own Connect,
      // QueryInventory and Disconnect.
      return asyncBuilder.Delay<IReadOnlyList<Product>>(new Purchasing.ConnectThenQuery(inAppBilling, ids, asyncBuilder));
    }
    /// <summary>
    /// Starts a purchase operation for the specified product.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    public static FSharpAsync<Result<Product, int>> buy(IInAppBilling inAppBilling, Product product) {
      FSharpAsyncBuilder asyncBuilder = ExtraTopLevelOperators.DefaultAsyncBuilder;
      // The result is Success holding the same product that was passed in, or Failure holding the
      // billing response code.
      return asyncBuilder.Delay<Result<Product, int>>(new Purchasing.ConnectThenBuy(inAppBilling, product, asyncBuilder));
    }
    /// <summary>
    /// Final step of the query path; it receives the list produced by QueryInventory and returns it
    /// unchanged.
    /// </summary>
    internal class ReturnProductsAndDisconnect : FSharpFunc<IReadOnlyList<Product>, FSharpAsync<IReadOnlyList<Product>>> {
      public IInAppBilling inAppBilling;
      public FSharpAsyncBuilder builder;
      internal ReturnProductsAndDisconnect(IInAppBilling inAppBilling, FSharpAsyncBuilder builder) {
        this.inAppBilling = inAppBilling;
        this.builder = builder;
      }
      public override FSharpAsync<IReadOnlyList<Product>> Invoke(IReadOnlyList<Product> products) {
        // This runs as the continuation of the QueryInventory task, so Disconnect happens only
        // after that task has completed.
        this.inAppBilling.Disconnect();
        return this.builder.Return<IReadOnlyList<Product>>(products);
      }
    }
    /// <summary>
    /// Second step of the query path; it runs after Connect's task completes and hands the
    /// inventory result to ReturnProductsAndDisconnect.
    /// </summary>
    internal class QueryProducts : FSharpFunc<Unit, FSharpAsync<IReadOnlyList<Product>>> {
      public IInAppBilling inAppBilling;
      public IEnumerable<string> ids;
      public FSharpAsyncBuilder builder;
      internal QueryProducts(IInAppBilling inAppBilling, IEnumerable<string> ids, FSharpAsyncBuilder builder) {
        this.inAppBilling = inAppBilling;
        this.ids = ids;
        this.builder = builder;
      }
      public override FSharpAsync<IReadOnlyList<Product>> Invoke(Unit _arg1) {
        // The product type argument is fixed to "subs", so only subscription products are
        // requested, whatever ids are supplied.
        return this.builder.Bind<IReadOnlyList<Product>, IReadOnlyList<Product>>(FSharpAsync.AwaitTask<IReadOnlyList<Product>>(this.inAppBilling.QueryInventory(this.ids, "subs")), new Purchasing.ReturnProductsAndDisconnect(this.inAppBilling, this.builder));
      }
    }
    internal class ConnectThenQuery : FSharpFunc<Unit, FSharpAsync<IReadOnlyList<Product>>> {
      public IInAppBilling inAppBilling;
      public IEnumerable<string> ids;
      public FSharpAsyncBuilder builder;
      internal ConnectThenQuery(IInAppBilling inAppBilling, IEnumerable<string> ids, FSharpAsyncBuilder builder) {
        this.inAppBilling = inAppBilling;
        this.ids = ids;
        this.builder = builder;
      }
      public override FSharpAsync<IReadOnlyList<Product>> Invoke(Unit unitVar) {
        // The Connect task must finish before QueryProducts is invoked; Bind passes its unit
        // result into that next step.
        return this.builder.Bind<Unit, IReadOnlyList<Product>>(FSharpAsync.AwaitTask(this.inAppBilling.Connect()), new Purchasing.QueryProducts(this.inAppBilling, this.ids, this.builder));
      }
    }
    /// <summary>
    /// Last step of the buy path; it turns the integer response code from BuyProduct into a Result.
    /// </summary>
    internal class HandlePurchaseResponse : FSharpFunc<int, FSharpAsync<Result<Product, int>>> {
      public IInAppBilling inAppBilling;
      public Product product;
      public FSharpAsyncBuilder builder;
      internal HandlePurchaseResponse(IInAppBilling inAppBilling, Product product, FSharpAsyncBuilder builder) {
        this.inAppBilling = inAppBilling;
        this.product = product;
        this.builder = builder;
      }
      public override FSharpAsync<Result<Product, int>> Invoke(int _arg2) {
        int responseCode = _arg2;
        Debug.WriteLine(ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("purchased : %i")).Invoke(responseCode));
        // Disconnect is called before the code is examined, so it happens for both success and
        // failure codes.
        this.inAppBilling.Disconnect();
        Debug.WriteLine(ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("bought item and response code is %i")).Invoke(responseCode));
        FSharpAsyncBuilder asyncBuilder = this.builder;
        Result<Product, int> result;
        // Only code 0 counts as success. For example, 0 yields Success(product), while 7 yields
        // Failure 7, and so does any other non-zero value, including negatives.
        switch (responseCode) {
          case 0:
            Debug.WriteLine(ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("bought item and response code is %i")).Invoke(responseCode));
            result = Result<Product, int>.NewSuccess(this.product);
            break;
          default:
            result = Result<Product, int>.NewFailure(responseCode);
            break;
        }
        return asyncBuilder.Return<Result<Product, int>>(result);
      }
    }
    /// <summary>
    /// Runs once Connect has completed, then passes the purchase response code to
    /// HandlePurchaseResponse.
    /// </summary>
    internal class BuyProductStep : FSharpFunc<Unit, FSharpAsync<Result<Product, int>>> {
      public IInAppBilling inAppBilling;
      public Product product;
      public FSharpAsyncBuilder builder;
      internal BuyProductStep(IInAppBilling inAppBilling, Product product, FSharpAsyncBuilder builder) {
        this.inAppBilling = inAppBilling;
        this.product = product;
        this.builder = builder;
      }
      public override FSharpAsync<Result<Product, int>> Invoke(Unit _arg1) {
        // Identifier, type and tag all come from the product itself; unlike the query path, the
        // type here is not fixed to "subs".
        return this.builder.Bind<int, Result<Product, int>>(FSharpAsync.AwaitTask<int>(this.inAppBilling.BuyProduct(this.product.ProductIdentifier, this.product.Type, this.product.Tag)), new Purchasing.HandlePurchaseResponse(this.inAppBilling, this.product, this.builder));
      }
    }
    /// <summary>
    /// First step of the buy path; it builds the chain so that Connect comes before any purchase
    /// request.
    /// </summary>
    internal class ConnectThenBuy : FSharpFunc<Unit, FSharpAsync<Result<Product , int>>> {
      public IInAppBilling inAppBilling;
      public Product product;
      public FSharpAsyncBuilder builder;
      internal ConnectThenBuy(IInAppBilling inAppBilling, Product product, FSharpAsyncBuilder builder) {
        this.inAppBilling = inAppBilling;
        this.product = product;
        this.builder = builder;
      }
      public override FSharpAsync<Result<Product, int>> Invoke(Unit unitVar) {
        // BuyProductStep is invoked only after the Connect task has completed.
        return this.builder.Bind<Unit, Result<Product, int>>(FSharpAsync.AwaitTask(this.inAppBilling.Connect()), new Purchasing.BuyProductStep(this.inAppBilling, this.product, this.builder));
      }
    }
  }
}
