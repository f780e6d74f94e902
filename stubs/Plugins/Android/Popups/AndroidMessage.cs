// Stand-in for the Android native plugin's AndroidMessage: a native message with one button ("Ok"
// unless given). It prints and stays open until answered (NativePopups.Answer, by the button's
// label or "CLOSED").
public class AndroidMessage
{
    public static AndroidMessage Create(string title, string message)
    {
        return Create(title, message, "Ok");
    }

    public static AndroidMessage Create(string title, string message, string ok)
    {
        NativePopups.Open(title, message, new NativePopups.Choice(ok, "CLOSED", null));
        return new AndroidMessage();
    }
}
