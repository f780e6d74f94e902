// Stand-in for the Android native plugin's billing inventory (AndroidInAppPurchaseManager.Client
// .Inventory): the products the game added and the purchases not yet consumed.
using System.Collections.Generic;

public class AndroidInventory
{
    readonly List<GoogleProductTemplate> products = new List<GoogleProductTemplate>();
    internal readonly List<GooglePurchaseTemplate> Purchases = new List<GooglePurchaseTemplate>();

    public List<GoogleProductTemplate> Products
    {
        get { return products; }
    }

    public GoogleProductTemplate GetProductDetails(string sku)
    {
        return products.Find(p => p.SKU == sku);
    }

    public bool IsProductPurchased(string sku)
    {
        return Purchases.Exists(p => p.SKU == sku);
    }
}
