// Stand-in for the Android native plugin's SA.Common.Util.IdFactory: hands out ids (here for local
// notifications), 1, 2, 3, ... within a run.
namespace SA.Common.Util
{
    public static class IdFactory
    {
        static int lastId;

        public static int NextId
        {
            get { return ++lastId; }
        }

        // For tests (NativePopups.ResetForTests).
        internal static void Reset()
        {
            lastId = 0;
        }
    }
}
