// Stand-in for Google Play Billing: results, purchases and product details.
using System.Collections.Generic;

namespace Android.BillingClient.Api
{
    /// <summary>
    /// Only three response codes and one purchase state exist here, far fewer than Play Billing
    /// defines, with no error or pending values. Results, purchases and product details are plain
    /// objects with settable properties.
    /// </summary>
    public enum BillingResponseCode
    {
        Ok = 0,
        UserCancelled = 1,
        ItemAlreadyOwned = 7
    }

    public class BillingResult : Java.Lang.Object
    {
        public BillingResponseCode ResponseCode { get; private set; }
        public string DebugMessage { get; private set; } = "";

        public static Builder NewBuilder()
        {
            return new Builder();
        }

        public class Builder : Java.Lang.Object
        {
            private readonly BillingResult _result = new BillingResult();

            public Builder SetResponseCode(BillingResponseCode responseCode)
            {
                _result.ResponseCode = responseCode;
                return this;
            }

            public Builder SetDebugMessage(string debugMessage)
            {
                _result.DebugMessage = debugMessage;
                return this;
            }

            public BillingResult Build()
            {
                return _result;
            }
        }
    }

    public enum PurchaseState
    {
        Purchased = 1
    }

    public class Purchase : Java.Lang.Object
    {
        public string ProductId { get; set; }
        public string ProductType { get; set; }
        public string PurchaseToken { get; set; }
        public PurchaseState PurchaseState { get; set; }
        public bool IsAcknowledged { get; set; }
    }

    public class ProductDetails : Java.Lang.Object
    {
        public string ProductId { get; set; }
        public string ProductType { get; set; }

        public IList<SubscriptionOfferDetails> GetSubscriptionOfferDetails()
        {
            // Each subscription gets one made-up offer instead of the offers Play Billing returns:
            // for example, product pro gives the token pro:monthly.
            return ProductType == BillingClient.ProductType.Subs
                ? new List<SubscriptionOfferDetails> { new SubscriptionOfferDetails { OfferToken = ProductId + ":monthly" } }
                : null;
        }

        public class SubscriptionOfferDetails : Java.Lang.Object
        {
            public string OfferToken { get; set; }
        }
    }

    public class QueryPurchasesResult : Java.Lang.Object
    {
        public BillingResult Result { get; set; }
        public IList<Purchase> Purchases { get; set; }
    }

    public class QueryProductDetailsResult : Java.Lang.Object
    {
        public BillingResult Result { get; set; }
        public IList<ProductDetails> ProductDetails { get; set; }
    }

    public class ConsumeResult : Java.Lang.Object
    {
    }

    public interface IPurchasesUpdatedListener
    {
        void OnPurchasesUpdated(BillingResult result, IList<Purchase> purchases);
    }
}
