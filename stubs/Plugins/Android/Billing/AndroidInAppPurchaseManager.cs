// Stand-in for the Android native plugin's Google Play billing client, AndroidInAppPurchaseManager
// (reached as AndroidInAppPurchaseManager.Client). Connecting always succeeds; retrieving fills in
// the details of the products the game added (title = SKU, a placeholder price unless set). Every
// purchase prints "[Billing] ..." and is refused as unpaid unless a test called SetPaidForTests(true);
// then it succeeds and the product stays purchased until consumed. All answers come at once.
using System;

public class AndroidInAppPurchaseManager : SA.Common.Pattern.Singleton<AndroidInAppPurchaseManager>
{
    public static event Action<BillingResult> ActionBillingSetupFinished;
    public static event Action<BillingResult> ActionRetrieveProducsFinished;
    public static event Action<BillingResult> ActionProductPurchased;
    public static event Action<BillingResult> ActionProductConsumed;

    // Google Play billing response codes used here.
    const int Ok = 0;
    const int ItemUnavailable = 4;
    const int Error = 6;
    const int ItemNotOwned = 8;

    static bool paid;
    static int orders;

    readonly AndroidInventory inventory = new AndroidInventory();

    public static AndroidInAppPurchaseManager Client
    {
        get { return Instance; }
    }

    // Default false: every purchase is answered with a failed (unpaid) BillingResult.
    public static void SetPaidForTests(bool paid)
    {
        AndroidInAppPurchaseManager.paid = paid;
    }

    public AndroidInventory Inventory
    {
        get { return inventory; }
    }

    public void AddProduct(string sku)
    {
        var product = new GoogleProductTemplate();
        product.SKU = sku;
        product.ProductType = AN_InAppType.Consumable;
        AddProduct(product);
    }

    public void AddProduct(GoogleProductTemplate product)
    {
        if (inventory.GetProductDetails(product.SKU) == null) {
            inventory.Products.Add(product);
        }
    }

    public void Connect()
    {
        ActionBillingSetupFinished?.Invoke(new BillingResult(Ok, "Setup successful."));
    }

    public void RetrieveProducDetails()
    {
        foreach (var product in inventory.Products) {
            if (string.IsNullOrEmpty(product.Title)) product.Title = product.SKU;
            if (product.Description == null) product.Description = string.Empty;
            if (string.IsNullOrEmpty(product.LocalizedPrice)) {
                product.Price = 0.99f;
                product.PriceCurrencyCode = "USD";
                product.LocalizedPrice = "$0.99";
            }
        }
        ActionRetrieveProducsFinished?.Invoke(new BillingResult(Ok, "Products retrieved."));
    }

    public void Purchase(string sku)
    {
        var product = inventory.GetProductDetails(sku);
        if (product == null) {
            Console.WriteLine("[Billing] purchase " + sku + ": item unavailable");
            ActionProductPurchased?.Invoke(new BillingResult(ItemUnavailable, "Item unavailable: " + sku));
            return;
        }
        if (!paid) {
            Console.WriteLine("[Billing] purchase " + product.Title + " " + product.LocalizedPrice + ": refused, unpaid");
            ActionProductPurchased?.Invoke(new BillingResult(Error, "Unpaid: the billing stand-in takes no payment"));
            return;
        }
        Console.WriteLine("[Billing] purchase " + product.Title + " " + product.LocalizedPrice + ": paid");
        var purchase = new GooglePurchaseTemplate();
        purchase.SKU = sku;
        purchase.OrderId = "stand-in-order-" + (++orders);
        purchase.Signature = string.Empty;
        inventory.Purchases.Add(purchase);
        ActionProductPurchased?.Invoke(new BillingResult(Ok, "Purchased.", purchase));
    }

    public void Consume(string sku)
    {
        var purchase = inventory.Purchases.Find(p => p.SKU == sku);
        if (purchase == null) {
            ActionProductConsumed?.Invoke(new BillingResult(ItemNotOwned, "Item not owned: " + sku));
            return;
        }
        inventory.Purchases.Remove(purchase);
        ActionProductConsumed?.Invoke(new BillingResult(Ok, "Consumed.", purchase));
    }

    // For tests (NativePopups.ResetForTests): forget handlers, back to unpaid.
    internal static void Reset()
    {
        ActionBillingSetupFinished = null;
        ActionRetrieveProducsFinished = null;
        ActionProductPurchased = null;
        ActionProductConsumed = null;
        paid = false;
        orders = 0;
    }
}
