// Stand-in for the Android native plugin's AN_PoupsProxy (its bridge to the native popups):
// showMessage opens a native message, as AndroidMessage does.
public static class AN_PoupsProxy
{
    public static void showMessage(string title, string message, AndroidDialogTheme theme)
    {
        AndroidMessage.Create(title, message);
    }
}
