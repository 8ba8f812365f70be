// Stand-in for Plugin.InAppBilling (Google Play billing): the store answers unpaid. It owns no
// purchase, and PurchaseAsync returns null (the user did not pay) unless a test has called
// AddPurchaseForTest for that product; only such a test purchase is ever returned or consumed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
    public enum ItemType { InAppPurchase }

    public enum PurchaseState { Purchased, Canceled, PaymentPending }

    public class InAppBillingPurchase
    {
        public string Id { get; set; }
        public string ProductId { get; set; }
        public string PurchaseToken { get; set; }
        public PurchaseState State { get; set; }
    }

    public class CrossInAppBilling
    {
        public static CrossInAppBilling Current { get; } = new CrossInAppBilling();

        readonly List<InAppBillingPurchase> purchases = new List<InAppBillingPurchase>();

        public void AddPurchaseForTest(InAppBillingPurchase purchase)
        {
            lock (purchases) purchases.Add(purchase);
        }

        public Task<bool> ConnectAsync(bool enablePendingPurchases) => Task.FromResult(true);

        public Task DisconnectAsync() => Task.CompletedTask;

        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType)
        {
            InAppBillingPurchase purchase;
            lock (purchases) purchase = purchases.FirstOrDefault(p => p.ProductId == productId);
            Console.WriteLine("InAppBilling.PurchaseAsync " + productId + ": " + (purchase == null ? "not paid" : purchase.State.ToString()));
            return Task.FromResult(purchase);
        }

        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType)
        {
            lock (purchases) return Task.FromResult<IEnumerable<InAppBillingPurchase>>(purchases.ToList());
        }

        public Task<bool> ConsumePurchaseAsync(string productId, string purchaseToken)
        {
            lock (purchases)
                return Task.FromResult(purchases.RemoveAll(p => p.ProductId == productId && p.PurchaseToken == purchaseToken) > 0);
        }
    }
}
