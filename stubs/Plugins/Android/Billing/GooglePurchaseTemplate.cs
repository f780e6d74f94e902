// Stand-in for the Android native plugin's GooglePurchaseTemplate: one purchase of a product.
public class GooglePurchaseTemplate
{
    public string SKU;
    public string OrderId;
    public string Signature;
}
