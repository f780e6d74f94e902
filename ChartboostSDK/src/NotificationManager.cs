/*
 * Schedules Android local notifications through the native plugin and cancels them around pause
 * and resume. Pausing lets PlayerData schedule its notifications, while resuming or calling Init
 * cancels every pending one. The id of the latest scheduled notification is kept so that it can be
 * cancelled on its own.
 */
using GameKit.Base;
using SA.Common.Util;
using System;
using UnityEngine;

public class NotificationManager : Singleton<NotificationManager>
{
    private int lastNotificationId;

    public void Init()
    {
        CancelAllLocalNotifications();
    }

    public void NotificationMessage(string message, int hour)
    {
        DateTime d = DateTime.Now;
        // Builds today's date at the given hour; an hour outside 0 to 23 makes the DateTime
        // constructor throw. If that time has passed, the next day is used: at 21:30 with hour 20,
        // the notification is set for 20:00 tomorrow.
        DateTime newDate = new DateTime(d.Year, d.Month, d.Day, hour, 0, 0);
        if (newDate < DateTime.Now)
        {
            newDate = newDate.AddDays(1);
        }
        NotificationMessage(message, newDate);
    }

    public void NotificationMessage(string message, DateTime newDate)
    {
        // Times that are not in the future are skipped without scheduling anything.
        if (newDate > DateTime.Now)
        {
            TimeSpan diff = newDate - DateTime.Now;
            double seconds = diff.TotalSeconds;

            // The delay is the gap from now, truncated to whole seconds.
            AndroidNotificationBuilder builder = new AndroidNotificationBuilder(IdFactory.NextId, message, string.Empty, (int)seconds);
            lastNotificationId = builder.Id;
            SA.Common.Pattern.Singleton<AndroidNotificationManager>.Instance.ScheduleLocalNotification(builder);
        }
    }

    void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            PlayerData.Instance.SetupNotification();
        }
        else
        {
            CancelAllLocalNotifications();
        }

    }

    public void CancelAllLocalNotifications()
    {
        SA.Common.Pattern.Singleton<AndroidNotificationManager>.Instance.CancelAllLocalNotifications();
    }

    public void CancelLastLocalNotifications()
    {
        SA.Common.Pattern.Singleton<AndroidNotificationManager>.Instance.CancelLocalNotification(lastNotificationId, true);
    }

    public void CheckNotificationSettings() { }
}
