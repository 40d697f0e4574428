// Stand-in for Unity IAP (UnityEngine.Purchasing: Product and the codeless IAP button). Not Unity's
// code. There is no store here: a purchase asked for is never paid, so the button reports a
// failure. Only a test's own call (onPurchaseComplete.Invoke with its own Product) completes one.
using UnityEngine.Events;

namespace UnityEngine.Purchasing
{
    public class ProductMetadata
    {
        public string isoCurrencyCode { get; }
        public decimal localizedPrice { get; }
        public ProductMetadata(decimal localizedPrice, string isoCurrencyCode) { this.localizedPrice = localizedPrice; this.isoCurrencyCode = isoCurrencyCode; }
    }

    public class Product
    {
        public ProductMetadata metadata { get; }
        public Product(ProductMetadata metadata) { this.metadata = metadata; }
    }

    public class IAPButton : MonoBehaviour
    {
        public class OnPurchaseCompletedEvent : UnityEvent<Product> { }
        public string productId;
        public OnPurchaseCompletedEvent onPurchaseComplete = new OnPurchaseCompletedEvent();

        /// <summary>What tapping the button does: the store is unpaid, so the purchase fails.</summary>
        public void PurchaseProduct()
        {
            Debug.Log("[IAP] purchase of " + productId + " failed: PurchasingUnavailable");
        }
    }
}
