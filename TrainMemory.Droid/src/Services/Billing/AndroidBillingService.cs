/*
 * Wraps the Android billing client for one-time in-app purchases and subscriptions behind
 * IBillingService. Each operation opens a fresh client connection through InitBillingClient, and
 * every later step overwrites the shared _billingResult field, so BillingResult reports the
 * outcome of the last step reached. Purchase and subscribe query the product details, launch the
 * billing UI, then block a background thread on a manual-reset wait handle until
 * OnPurchasesUpdated stores the result and the first purchase and signals it. A bought one-time
 * product is then consumed and a bought subscription acknowledged. IsBusy keeps the three
 * user-facing flows from overlapping, since they share these fields.
 */
using Android.BillingClient.Api;
using Android.Content;
using Android.Runtime;
using TrainMemory.Core.Services.Billing;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace TrainMemory.Droid.Services.Billing
{
    /// <summary>
    /// Acts as the client's purchase listener, which is why it derives from Java.Lang.Object and
    /// passes itself to SetListener.
    /// </summary>
    public class AndroidBillingService : Java.Lang.Object, IBillingService, IPurchasesUpdatedListener
    {
        /// <summary>
        /// Details of the single product being bought, filled by InitProductDetailsAsync and read
        /// by the launch methods.
        /// </summary>
        private ProductDetails _currentProductDetails = null;
        /// <summary>
        /// First purchase reported by OnPurchasesUpdated for the flow in progress; null when the
        /// result was not Ok.
        /// </summary>
        private Purchase _currentPurchase = null;
        /// <summary>
        /// Blocks the launch methods until the purchase callback fires.
        /// </summary>
        private EventWaitHandle _purchaseEwh = null;
        /// <summary>
        /// Most recent result from any step, including the messages built locally for missing
        /// internet or products.
        /// </summary>
        private BillingResult _billingResult = null;

        /// <summary>
        /// Checked and set only by IsSubscriptionActive, PurchaseAsync and SubscribeAsync; a second
        /// call while one runs returns false at once.
        /// </summary>
        public bool IsBusy { get; private set; }

        /// <summary>
        /// Empty when nothing has run yet or the user cancelled, so callers can show this text
        /// directly.
        /// </summary>
        public string BillingResult
        {
            get
            {
                return GetBillingResultString();
            }
        }

        /// <summary>
        /// Manual reset means a Set stays signalled until Reset, which is why each flow resets the
        /// handle before waiting and again in its finally block.
        /// </summary>
        public AndroidBillingService() : base()
        {
            _purchaseEwh = new EventWaitHandle(false, EventResetMode.ManualReset);
        }

        /// <summary>
        /// Consumes every in-app purchase in the Purchased state, so a one-time product can be
        /// bought again; purchases in other states, such as pending, are left alone.
        /// </summary>
        public async Task TryConsumeAll()
        {
            BillingClient billingClient = null;
            billingClient = await InitBillingClient(billingClient);
            // A false IsReady or a non-Ok connection result ends the method quietly with no
            // exception.
            if (!billingClient.IsReady || (_billingResult == null || _billingResult.ResponseCode != BillingResponseCode.Ok))
            {
                return;
            }
            var queryPurchasesParams = QueryPurchasesParams.NewBuilder()
                                            .SetProductType(BillingClient.ProductType.Inapp)
                                            .Build();
            var queryPurchasesResult = await billingClient.QueryPurchasesAsync(queryPurchasesParams);
            foreach (var purchase in queryPurchasesResult.Purchases)
            {
                if (purchase.PurchaseState == PurchaseState.Purchased)
                {
                    await ConsumePurchaseAsync(billingClient, purchase.PurchaseToken);
                }
            }
        }

        /// <summary>
        /// Acknowledges subscriptions that are purchased but not yet acknowledged, the same step
        /// SubscribeAsync performs after a new subscription.
        /// </summary>
        public async Task TryAcknowledgeAll()
        {
            BillingClient billingClient = null;
            billingClient = await InitBillingClient(billingClient);
            if (!billingClient.IsReady || (_billingResult == null || _billingResult.ResponseCode != BillingResponseCode.Ok))
            {
                return;
            }
            var queryPurchasesParams = QueryPurchasesParams.NewBuilder()
                                            .SetProductType(BillingClient.ProductType.Subs)
                                            .Build();
            var queryPurchasesResult = await billingClient.QueryPurchasesAsync(queryPurchasesParams);
            foreach (var purchase in queryPurchasesResult.Purchases)
            {
                // Already acknowledged purchases are skipped, so running this repeatedly does no
                // extra work.
                if(purchase.PurchaseState == PurchaseState.Purchased && !purchase.IsAcknowledged)
                {
                    await AcknowledgePurchaseAsync(billingClient, purchase.PurchaseToken);
                }
            }
        }

        /// <summary>
        /// Returns true only when some subscription is both purchased and acknowledged; productId
        /// and appId are not used in the check.
        /// </summary>
        public async Task<bool> IsSubscriptionActive(string productId, string appId)
        {
            if (IsBusy || !IsInternetAccess())
            {
                return false;
            }
            try
            {
                IsBusy = true;
                // Cleared so an earlier flow's result or purchase cannot leak into this check.
                _billingResult = null;
                _currentProductDetails = null;
                _currentPurchase = null;
                BillingClient billingClient = null;
                billingClient = await InitBillingClient(billingClient);
                if (!billingClient.IsReady || (_billingResult == null || _billingResult.ResponseCode != BillingResponseCode.Ok))
                {
                    return false;
                }
                var queryPurchasesParams = QueryPurchasesParams.NewBuilder()
                                                .SetProductType(BillingClient.ProductType.Subs)
                                                .Build();
                var queryPurchasesResult = await billingClient.QueryPurchasesAsync(queryPurchasesParams);
                _billingResult = queryPurchasesResult.Result;
                // An unacknowledged purchase does not count as active here.
                var purchase = queryPurchasesResult.Purchases.FirstOrDefault(s => s.IsAcknowledged && s.PurchaseState == PurchaseState.Purchased);
                // A successful query with no match is replaced by a message, so BillingResult
                // reads "No active subscriptions" rather than the response code name.
                if (_billingResult.ResponseCode == BillingResponseCode.Ok && purchase == null)
                {
                    _billingResult = Android.BillingClient.Api.BillingResult.NewBuilder().SetDebugMessage("No active subscriptions").Build();
                }
                return purchase != null;
            }
            finally
            {
                // Resets the wait handle even though this method never waits on it, so no stale
                // signal survives into the next flow.
                _purchaseEwh.Reset();
                IsBusy = false;
            }
        }

        /// <summary>
        /// Buys a one-time product and consumes it; returns true only if the flow reports Purchased
        /// and the final result is Ok.
        /// </summary>
        public async Task<bool> PurchaseAsync(string productId, string appId)
        {
            // Clears any signal left from an earlier callback before the busy check.
            _purchaseEwh.Reset();
            if (IsBusy || !IsInternetAccess())
            {
                return false;
            }
            try
            {
                IsBusy = true;
                _billingResult = null;
                _currentProductDetails = null;
                _currentPurchase = null;
                BillingClient billingClient = null;
                billingClient = await InitBillingClient(billingClient);
                if (!billingClient.IsReady || (_billingResult == null || _billingResult.ResponseCode != BillingResponseCode.Ok))
                {
                    return false;
                }
                // Sets _currentProductDetails to the first match, or leaves it null when the query
                // fails or returns nothing.
                await InitProductDetailsAsync(billingClient, productId, BillingClient.ProductType.Inapp);
                // Closes the connection and opens a new one; this replaces _billingResult from the
                // product query with the new connection's result.
                billingClient = await InitBillingClient(billingClient);
                if ((_currentProductDetails == null) || (_billingResult == null || _billingResult.ResponseCode != BillingResponseCode.Ok))
                {
                    return false;
                }
                await LaunchBillingInappFlowAsync(billingClient);
                // Pending or cancelled outcomes fall into the else branch and return false without
                // consuming.
                if (_currentPurchase != null && _billingResult.ResponseCode == BillingResponseCode.Ok && _currentPurchase.PurchaseState == PurchaseState.Purchased)
                {
                    await ConsumePurchaseAsync(billingClient, _currentPurchase.PurchaseToken);
                } else
                {
                    return false;
                }
                // Reached only after a successful consume call; the early returns above leave the
                // connection open.
                CloseBillingClient(billingClient);
                return _billingResult.ResponseCode == BillingResponseCode.Ok;
            } finally
            {
                _purchaseEwh.Reset();
                IsBusy = false;
            }
        }

        /// <summary>
        /// Same steps as PurchaseAsync, but for a subscription product, which is acknowledged
        /// rather than consumed.
        /// </summary>
        public async Task<bool> SubscribeAsync(string productId, string appId)
        {
            _purchaseEwh.Reset();
            // Checked before IsBusy is touched, so an empty id never blocks another call.
            if (string.IsNullOrEmpty(productId))
            {
                _billingResult = Android.BillingClient.Api.BillingResult.NewBuilder().SetDebugMessage("Subscription can not be empty").Build();
                return false;
            }
            if (IsBusy || !IsInternetAccess())
            {
                return false;
            }
            try
            {
                IsBusy = true;
                _billingResult = null;
                _currentProductDetails = null;
                _currentPurchase = null;
                BillingClient billingClient = null;
                billingClient = await InitBillingClient(billingClient);
                if (!billingClient.IsReady || (_billingResult == null || _billingResult.ResponseCode != BillingResponseCode.Ok))
                {
                    return false;
                }
                await InitProductDetailsAsync(billingClient, productId, BillingClient.ProductType.Subs);
                billingClient = await InitBillingClient(billingClient);
                if (_billingResult == null || _billingResult.ResponseCode != BillingResponseCode.Ok)
                {
                    return false;
                }
                // After the check above the result is Ok, so this branch fires when the product id
                // matched nothing.
                if ((_currentProductDetails == null) && (_billingResult != null && _billingResult.ResponseCode == BillingResponseCode.Ok))
                {
                    _billingResult = Android.BillingClient.Api.BillingResult.NewBuilder().SetDebugMessage("Subscription error: can not find subscription").Build();
                    return false;
                }
                // Uses the first offer of the product, so the plan a user gets depends on the
                // order the store returns offers.
                await LaunchBillingSubscriptionFlowAsync(billingClient);
                if (_currentPurchase != null && _billingResult.ResponseCode == BillingResponseCode.Ok && _currentPurchase.PurchaseState == PurchaseState.Purchased)
                {
                    await AcknowledgePurchaseAsync(billingClient, _currentPurchase.PurchaseToken);
                } else
                {
                    return false;
                }
                CloseBillingClient(billingClient);
                return _billingResult.ResponseCode == BillingResponseCode.Ok;
            } finally
            {
                _purchaseEwh.Reset();
                IsBusy = false;
            }
        }

        /// <summary>
        /// Ends and unregisters any given client, builds a new one and stores the connection result
        /// in _billingResult for the caller to check.
        /// </summary>
        private async Task<BillingClient> InitBillingClient(BillingClient billingClient)
        {
            CloseBillingClient(billingClient);
            billingClient = GetBillingClient();
            _billingResult = await billingClient.StartConnectionAsync();
            return billingClient;
        }

        /// <summary>
        /// Queries one product id of one type; a non-Ok result leaves _currentProductDetails
        /// unchanged from its prior value.
        /// </summary>
        private async Task InitProductDetailsAsync(BillingClient billingClient, string productId, string productType)
        {
            var queryProductDetailsParams = QueryProductDetailsParams.NewBuilder()
                .SetProductList(new List<QueryProductDetailsParams.Product> {
                        QueryProductDetailsParams.Product.NewBuilder()
                            .SetProductType(productType)
                            .SetProductId(productId)
                            .Build()
                    })
                .Build();
            QueryProductDetailsResult productDetailsResult = await billingClient.QueryProductDetailsAsync(queryProductDetailsParams);
            _billingResult = productDetailsResult.Result;
            if (productDetailsResult.Result.ResponseCode == BillingResponseCode.Ok)
            {
                // Only one product is requested, so the first entry is the only one expected.
                _currentProductDetails = productDetailsResult.ProductDetails.FirstOrDefault();
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread because WaitOne blocks until the listener fires, which must
        /// not happen on the UI thread that shows the billing screen.
        /// </summary>
        private async Task LaunchBillingInappFlowAsync(BillingClient billingClient)
        {
            await Task.Run(() =>
            {
                _purchaseEwh.Reset();
                var productParams = BillingFlowParams.ProductDetailsParams.NewBuilder()
                            .SetProductDetails(_currentProductDetails)
                            .Build();
                var flowParams = BillingFlowParams.NewBuilder()
                            .SetProductDetailsParamsList(new List<BillingFlowParams.ProductDetailsParams> { productParams })
                            .Build();

                // Invoke Google billing activity with product id and type
                billingClient.LaunchBillingFlow(Platform.CurrentActivity, flowParams);
                // Released by OnPurchasesUpdated after it stores the result and purchase, so the
                // caller can read them once this task completes.
                _purchaseEwh.WaitOne();
            });
        }

        private async Task LaunchBillingSubscriptionFlowAsync(BillingClient billingClient)
        {
            await Task.Run(() =>
            {
                _purchaseEwh.Reset();
                // Subscriptions need an offer token in the flow params, unlike one-time products.
                var productOffer = _currentProductDetails.GetSubscriptionOfferDetails().FirstOrDefault();
                var productParams = BillingFlowParams.ProductDetailsParams.NewBuilder()
                                        .SetProductDetails(_currentProductDetails)
                                        .SetOfferToken(productOffer.OfferToken)
                                        .Build();
                var flowParams = BillingFlowParams.NewBuilder()
                                        .SetProductDetailsParamsList(new List<BillingFlowParams.ProductDetailsParams> { productParams })
                                        .Build();

                // Invoke Google billing activity with product id and type
                billingClient.LaunchBillingFlow(Platform.CurrentActivity, flowParams);
                _purchaseEwh.WaitOne();
            });
        }

        /// <summary>
        /// Consumes by token; the returned result is not stored in _billingResult, so callers see
        /// the earlier flow's result.
        /// </summary>
        private Task<ConsumeResult> ConsumePurchaseAsync(BillingClient billingClient, string purchaseToken)
        {
            var consumeParams = ConsumeParams.NewBuilder()
                                        .SetPurchaseToken(purchaseToken)
                                        .Build();
            return billingClient.ConsumeAsync(consumeParams);
        }

        /// <summary>
        /// Acknowledges by token; as with consuming, the result does not update _billingResult.
        /// </summary>
        private Task<BillingResult> AcknowledgePurchaseAsync(BillingClient billingClient, string purchaseToken)
        {
            var acknowledgePurchaseParams = AcknowledgePurchaseParams.NewBuilder()
                                        .SetPurchaseToken(purchaseToken)
                                        .Build();
            return billingClient.AcknowledgePurchaseAsync(acknowledgePurchaseParams);
        }

        /// <summary>
        /// Built on the current activity with this instance as listener; pending purchases are
        /// enabled, so a purchase may arrive in a pending state.
        /// </summary>
        private BillingClient GetBillingClient()
        {
            return BillingClient.NewBuilder((Context)Platform.CurrentActivity)
                .SetListener(this)
                .EnablePendingPurchases()
                .Build();
        }

        /// <summary>
        /// Accepts null, in which case nothing is ended or unregistered.
        /// </summary>
        private void CloseBillingClient(BillingClient billingClient)
        {
            if(billingClient != null)
            {
                billingClient.EndConnection();
            }
            billingClient?.UnregisterFromRuntime();
            billingClient = null;
        }

        /// <summary>
        /// Disposes the Java peer first, then the wait handle; the null-conditional allows Dispose
        /// to run more than once.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            _purchaseEwh?.Dispose();
            _purchaseEwh = null;
        }

        /// <summary>
        /// Prefers the debug message and falls back to the response code name, for example
        /// ItemAlreadyOwned when the message is empty.
        /// </summary>
        private string GetBillingResultString()
        {
            if (_billingResult != null && _billingResult.ResponseCode != BillingResponseCode.UserCancelled)
            {
                if (!string.IsNullOrEmpty(_billingResult.DebugMessage))
                { 
                    return _billingResult.DebugMessage.ToString();
                }
                return _billingResult.ResponseCode.ToString();
            }
            return "";
        }

        /// <summary>
        /// Called by the billing client when a launched flow finishes, whether bought, cancelled or
        /// failed, and always signals the waiting launch method.
        /// </summary>
        public void OnPurchasesUpdated(BillingResult res, IList<Purchase> purchases)
        {
            _billingResult = res;
            if (res.ResponseCode == BillingResponseCode.Ok)
            {
                // Only the first purchase is kept, matching the single-product flows above.
                _currentPurchase = purchases.FirstOrDefault();
            }
            _purchaseEwh.Set();
        }

        /// <summary>
        /// Any status other than full internet, such as local-only access, fails and records "No
        /// internet" as the result.
        /// </summary>
        private bool IsInternetAccess()
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                _billingResult = Android.BillingClient.Api.BillingResult.NewBuilder().SetDebugMessage("No internet").Build();
                return false;
            }
            return true;
        }
    }
}
