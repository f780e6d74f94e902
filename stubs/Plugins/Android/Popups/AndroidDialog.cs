// Stand-in for the Android native plugin's AndroidDialog: a native yes/no dialog. It prints and
// stays open until answered (NativePopups.Answer); then ActionComplete gets POSITIVE or NEGATIVE.
using System;

public class AndroidDialog
{
    public event Action<AndroidDialogResult> ActionComplete;

    public static AndroidDialog Create(string title, string message, string yes, string no, AndroidDialogTheme theme = AndroidDialogTheme.DEFAULT_THEME)
    {
        var dialog = new AndroidDialog();
        NativePopups.Open(title, message,
            new NativePopups.Choice(yes, "POSITIVE", () => dialog.Complete(AndroidDialogResult.POSITIVE)),
            new NativePopups.Choice(no, "NEGATIVE", () => dialog.Complete(AndroidDialogResult.NEGATIVE)));
        return dialog;
    }

    void Complete(AndroidDialogResult result)
    {
        ActionComplete?.Invoke(result);
    }
}
