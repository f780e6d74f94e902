// Stand-in for the Android native plugin's GoogleProductTemplate: a billing product and the details
// the store gives for it.
public class GoogleProductTemplate
{
    public string SKU;
    public AN_InAppType ProductType;
    public string Title;
    public string Description;
    public string LocalizedPrice;
    public float Price;
    public string PriceCurrencyCode;
}
