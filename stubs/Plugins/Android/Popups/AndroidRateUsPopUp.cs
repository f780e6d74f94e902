// Stand-in for the Android native plugin's AndroidRateUsPopUp: the native rate dialog with Rate,
// Later and No, thanks. It prints and stays open until answered (NativePopups.Answer); Rate opens
// the store link; ActionComplete gets RATED, REMIND or DECLINED.
using System;
using UnityEngine;

public class AndroidRateUsPopUp
{
    public event Action<AndroidDialogResult> ActionComplete;

    public static AndroidRateUsPopUp Create(string title, string message, string url)
    {
        var popup = new AndroidRateUsPopUp();
        NativePopups.Open(title, message,
            new NativePopups.Choice("Rate", "RATED", () => {
                Application.OpenURL(url);
                popup.Complete(AndroidDialogResult.RATED);
            }),
            new NativePopups.Choice("Later", "REMIND", () => popup.Complete(AndroidDialogResult.REMIND)),
            new NativePopups.Choice("No, thanks", "DECLINED", () => popup.Complete(AndroidDialogResult.DECLINED)));
        return popup;
    }

    void Complete(AndroidDialogResult result)
    {
        ActionComplete?.Invoke(result);
    }
}
