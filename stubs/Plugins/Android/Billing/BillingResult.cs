// Stand-in for the Android native plugin's BillingResult: a Google Play billing response code
// (0 is success), its message and, for purchases and consumptions, the purchase.
public class BillingResult
{
    public BillingResult(int response, string message, GooglePurchaseTemplate purchase = null)
    {
        Response = response;
        Message = message;
        Purchase = purchase;
    }

    public int Response { get; private set; }

    public string Message { get; private set; }

    public GooglePurchaseTemplate Purchase { get; private set; }

    public bool IsSuccess
    {
        get { return Response == 0; }
    }
}
