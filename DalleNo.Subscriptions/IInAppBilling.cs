namespace DalleNo.Subscriptions
{
    using Microsoft.FSharp.Core;
    
    /// <summary>
    ///     In-app billing interface.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    [AllowNullLiteral]
    public interface IInAppBilling
    {
        /// <summary>
        ///     Opens a connection to the payment provider.
        /// </summary>
        /// <returns>An asynchronous operation.</returns>
        System.Threading.Tasks.Task Connect();

        /// <summary>
        ///     Gets in-app billing products.
        /// </summary>
        /// <param name="skus">Set of product IDs.</param>
        /// <param name="itemType">Item type.</param>
        /// <returns>An asynchronous operation whose result is the billing inventory.</returns>
        [CompilationArgumentCounts(new int[] { 1, 1 })]
        System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyList<Product>> QueryInventory(System.Collections.Generic.IEnumerable<string> skus, string itemType);

        /// <summary>
        ///     Buys a specific product.
        /// </summary>
        /// <param name="productId">The product identifier.</param>
        /// <param name="itemType">The item type.</param>
        /// <param name="developerPayload">The developer payload.</param>
        /// <returns>An asynchronous operation whose result is a purchase request code.</returns>
        [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
        System.Threading.Tasks.Task<int> BuyProduct(string productId, string itemType, object developerPayload);

        /// <summary>
        ///     Gets user purchases for given item type.
        /// </summary>
        /// <param name="itemType">The item type.</param>
        /// <returns>An asynchronous operation whose result is a set of user purchases.</returns>
        System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyList<Purchase>> GetPurchases(string itemType);
        
        /// <summary>
        ///     Closes the connection to the payment provider.
        /// </summary>
        void Disconnect();

        /// <summary>
        ///     Restores subscription purchases from the app store.
        /// </summary>
        void Restore();
    }
}
