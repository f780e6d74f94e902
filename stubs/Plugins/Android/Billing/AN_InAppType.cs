// Stand-in for the Android native plugin's AN_InAppType: the kind of a billing product.
public enum AN_InAppType
{
    Consumable,
    NonConsumable,
    Subscription
}
