// Stand-in for the Chartboost SDK's ChartboostSDK.CBImpressionError: the error type of the
// didFailToLoad* events. The stand-in never fails to load an ad, so no value is ever passed.
namespace ChartboostSDK
{
    public enum CBImpressionError
    {
    }
}
