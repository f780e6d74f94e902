// Stand-in for the Android native plugin's AndroidNativeUtility: the native preloader (a spinner
// dialog). ShowPreloader prints "[Dialog] title: message [preloader]"; it stays until hidden.
public static class AndroidNativeUtility
{
    public static void ShowPreloader(string title, string message)
    {
        NativePopups.ShowPreloader(title, message);
    }

    public static void HidePreloader()
    {
        NativePopups.HidePreloader();
    }
}
