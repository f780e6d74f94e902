// Stand-in for the Android native plugin's AndroidNotificationManager: toasts and local
// notifications. A toast prints "[Toast] text"; scheduling prints "[Notification] #id in N s: ..."
// and returns the id; cancelling prints what is cancelled. Nothing is delivered later.
using System;
using System.Collections.Generic;

public class AndroidNotificationManager : SA.Common.Pattern.Singleton<AndroidNotificationManager>
{
    readonly List<AndroidNotificationBuilder> scheduled = new List<AndroidNotificationBuilder>();

    public void ShowToastNotification(string text)
    {
        Console.WriteLine("[Toast] " + text);
    }

    public void ShowToastNotification(string text, int duration)
    {
        ShowToastNotification(text);
    }

    public int ScheduleLocalNotification(AndroidNotificationBuilder builder)
    {
        scheduled.RemoveAll(n => n.Id == builder.Id);
        scheduled.Add(builder);
        var text = builder.Title;
        if (!string.IsNullOrEmpty(builder.Message)) text += " - " + builder.Message;
        Console.WriteLine("[Notification] #" + builder.Id + " in " + builder.Time + " s: " + text);
        return builder.Id;
    }

    public void CancelLocalNotification(int id, bool clearFromPrefs)
    {
        scheduled.RemoveAll(n => n.Id == id);
        Console.WriteLine("[Notification] cancelled #" + id);
    }

    public void CancelAllLocalNotifications()
    {
        Console.WriteLine("[Notification] cancelled all (" + scheduled.Count + " scheduled)");
        scheduled.Clear();
    }
}
