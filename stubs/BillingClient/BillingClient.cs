// Stand-in for Google Play Billing: the client, over the device's store of purchases. The store
// answers unpaid: nothing is owned and a purchase flow ends cancelled by the user, unless a test
// completes the next flow or puts an active subscription in it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;

namespace Android.BillingClient.Api
{
    public class BillingClient : Java.Lang.Object
    {
        private static readonly List<Purchase> _purchases = new List<Purchase>();
        private static bool _completeNextFlow;

        private IPurchasesUpdatedListener _listener;

        private BillingClient()
        {
        }

        public bool IsReady { get; private set; }

        public static Builder NewBuilder(Context context)
        {
            return new Builder();
        }

        /// <summary>
        /// Test only: the next purchase flow is paid and completes.
        /// </summary>
        public static void CompleteNextPurchaseFlow()
        {
            _completeNextFlow = true;
        }

        /// <summary>
        /// Test only: the store holds an active, acknowledged subscription to the product.
        /// </summary>
        public static void AddActiveSubscription(string productId)
        {
            _purchases.Add(NewPurchase(productId, ProductType.Subs, true));
        }

        /// <summary>
        /// Test only: a new device, with nothing owned.
        /// </summary>
        public static void ResetStore()
        {
            _purchases.Clear();
            _completeNextFlow = false;
        }

        public Task<BillingResult> StartConnectionAsync()
        {
            // Ready at once and always Ok, whereas Play Billing connects to the store service and
            // can fail or disconnect.
            IsReady = true;
            return Task.FromResult(Ok());
        }

        public void EndConnection()
        {
            IsReady = false;
        }

        public Task<QueryPurchasesResult> QueryPurchasesAsync(QueryPurchasesParams queryParams)
        {
            var owned = _purchases.Where(p => p.ProductType == queryParams.ProductType).ToList();
            return Task.FromResult(new QueryPurchasesResult { Result = Ok(), Purchases = owned });
        }

        public Task<QueryProductDetailsResult> QueryProductDetailsAsync(QueryProductDetailsParams queryParams)
        {
            // Any non-empty product ID gets details holding only its ID and type. Play returns
            // only products set up for the app, with prices and offers.
            var details = queryParams.ProductList
                .Where(p => !string.IsNullOrEmpty(p.ProductId))
                .Select(p => new ProductDetails { ProductId = p.ProductId, ProductType = p.ProductType })
                .ToList();
            return Task.FromResult(new QueryProductDetailsResult { Result = Ok(), ProductDetails = details });
        }

        public BillingResult LaunchBillingFlow(Activity activity, BillingFlowParams flowParams)
        {
            var product = flowParams.ProductDetailsParamsList.First().ProductDetails;
            Console.WriteLine("Billing flow: " + product.ProductId);
            BillingResult result;
            IList<Purchase> purchases = null;
            if (_purchases.Any(p => p.ProductId == product.ProductId))
            {
                result = BillingResult.NewBuilder().SetResponseCode(BillingResponseCode.ItemAlreadyOwned).Build();
            }
            else if (_completeNextFlow)
            {
                _completeNextFlow = false;
                var purchase = NewPurchase(product.ProductId, product.ProductType, false);
                _purchases.Add(purchase);
                purchases = new List<Purchase> { purchase };
                result = Ok();
            }
            else
            {
                result = BillingResult.NewBuilder().SetResponseCode(BillingResponseCode.UserCancelled).Build();
            }
            // The listener is called at once, inside LaunchBillingFlow. Play reports the result
            // later, after its purchase screen closes.
            _listener.OnPurchasesUpdated(result, purchases);
            return result;
        }

        public Task<ConsumeResult> ConsumeAsync(ConsumeParams consumeParams)
        {
            _purchases.RemoveAll(p => p.PurchaseToken == consumeParams.PurchaseToken && p.ProductType == ProductType.Inapp);
            return Task.FromResult(new ConsumeResult());
        }

        public Task<BillingResult> AcknowledgePurchaseAsync(AcknowledgePurchaseParams acknowledgeParams)
        {
            foreach (var purchase in _purchases.Where(p => p.PurchaseToken == acknowledgeParams.PurchaseToken))
                purchase.IsAcknowledged = true;
            return Task.FromResult(Ok());
        }

        private static BillingResult Ok()
        {
            return BillingResult.NewBuilder().SetResponseCode(BillingResponseCode.Ok).Build();
        }

        private static Purchase NewPurchase(string productId, string productType, bool isAcknowledged)
        {
            return new Purchase
            {
                ProductId = productId,
                ProductType = productType,
                PurchaseToken = Guid.NewGuid().ToString("N"),
                PurchaseState = PurchaseState.Purchased,
                IsAcknowledged = isAcknowledged
            };
        }

        public static class ProductType
        {
            public const string Inapp = "inapp";
            public const string Subs = "subs";
        }

        public class Builder : Java.Lang.Object
        {
            private readonly BillingClient _client = new BillingClient();

            public Builder SetListener(IPurchasesUpdatedListener listener)
            {
                _client._listener = listener;
                return this;
            }

            public Builder EnablePendingPurchases()
            {
                return this;
            }

            public BillingClient Build()
            {
                return _client;
            }
        }
    }
}
