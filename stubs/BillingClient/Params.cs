// Stand-in for Google Play Billing: the parameters of the client's calls and their builders.
using System.Collections.Generic;

namespace Android.BillingClient.Api
{
    /// <summary>
    /// Builders for the billing client's request objects. Each builder fills one object it creates
    /// up front, and Build returns that same object, so a setter called after Build still changes
    /// it. No Build here checks for missing values, whereas Play Billing's builders throw
    /// IllegalArgumentException when, for example, a product type, product id or purchase token is
    /// not set.
    /// </summary>
    public class QueryPurchasesParams : Java.Lang.Object
    {
        public string ProductType { get; private set; }

        public static Builder NewBuilder()
        {
            return new Builder();
        }

        public class Builder : Java.Lang.Object
        {
            private readonly QueryPurchasesParams _params = new QueryPurchasesParams();

            public Builder SetProductType(string productType)
            {
                _params.ProductType = productType;
                return this;
            }

            public QueryPurchasesParams Build()
            {
                return _params;
            }
        }
    }

    public class QueryProductDetailsParams : Java.Lang.Object
    {
        public IList<Product> ProductList { get; private set; }

        public static Builder NewBuilder()
        {
            return new Builder();
        }

        public class Builder : Java.Lang.Object
        {
            private readonly QueryProductDetailsParams _params = new QueryProductDetailsParams();

            public Builder SetProductList(IList<Product> productList)
            {
                _params.ProductList = productList;
                return this;
            }

            public QueryProductDetailsParams Build()
            {
                return _params;
            }
        }

        public class Product : Java.Lang.Object
        {
            public string ProductId { get; private set; }
            public string ProductType { get; private set; }

            public static Builder NewBuilder()
            {
                return new Builder();
            }

            public class Builder : Java.Lang.Object
            {
                private readonly Product _product = new Product();

                public Builder SetProductId(string productId)
                {
                    _product.ProductId = productId;
                    return this;
                }

                public Builder SetProductType(string productType)
                {
                    _product.ProductType = productType;
                    return this;
                }

                public Product Build()
                {
                    return _product;
                }
            }
        }
    }

    public class BillingFlowParams : Java.Lang.Object
    {
        public IList<ProductDetailsParams> ProductDetailsParamsList { get; private set; }

        public static Builder NewBuilder()
        {
            return new Builder();
        }

        public class Builder : Java.Lang.Object
        {
            private readonly BillingFlowParams _params = new BillingFlowParams();

            public Builder SetProductDetailsParamsList(IList<ProductDetailsParams> productDetailsParamsList)
            {
                _params.ProductDetailsParamsList = productDetailsParamsList;
                return this;
            }

            public BillingFlowParams Build()
            {
                return _params;
            }
        }

        public class ProductDetailsParams : Java.Lang.Object
        {
            public ProductDetails ProductDetails { get; private set; }
            public string OfferToken { get; private set; }

            public static Builder NewBuilder()
            {
                return new Builder();
            }

            public class Builder : Java.Lang.Object
            {
                private readonly ProductDetailsParams _params = new ProductDetailsParams();

                public Builder SetProductDetails(ProductDetails productDetails)
                {
                    _params.ProductDetails = productDetails;
                    return this;
                }

                public Builder SetOfferToken(string offerToken)
                {
                    _params.OfferToken = offerToken;
                    return this;
                }

                public ProductDetailsParams Build()
                {
                    return _params;
                }
            }
        }
    }

    /// <summary>
    /// The parameters of consume and acknowledge: the purchase's token.
    /// </summary>
    public class PurchaseTokenParams<T> : Java.Lang.Object where T : PurchaseTokenParams<T>, new()
    {
        public string PurchaseToken { get; private set; }

        public static Builder NewBuilder()
        {
            return new Builder();
        }

        public class Builder : Java.Lang.Object
        {
            private readonly T _params = new T();

            public Builder SetPurchaseToken(string purchaseToken)
            {
                _params.PurchaseToken = purchaseToken;
                return this;
            }

            public T Build()
            {
                return _params;
            }
        }
    }

    public class ConsumeParams : PurchaseTokenParams<ConsumeParams>
    {
    }

    public class AcknowledgePurchaseParams : PurchaseTokenParams<AcknowledgePurchaseParams>
    {
    }
}
