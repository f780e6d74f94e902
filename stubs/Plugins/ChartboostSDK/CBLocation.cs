// Stand-in for the Chartboost SDK's ChartboostSDK.CBLocation: a named ad location. The game only
// uses Default; the name is what a location prints as.
namespace ChartboostSDK
{
    public sealed class CBLocation
    {
        public static readonly CBLocation Default = new CBLocation("Default");

        readonly string name;

        CBLocation(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }
    }
}
