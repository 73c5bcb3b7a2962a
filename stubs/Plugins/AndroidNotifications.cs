// Stand-in for the Android Native plug-in's local notifications: each gets the next id (kept in PlayerPrefs, as the
// plug-in keeps it) and waits in the manager's list until it is cancelled.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LocalNotificationTemplate
{
    public int Id;
    public string Title;
    public string Message;
    public DateTime FireDate;
}

public class AndroidNotificationManager : SA.Common.Pattern.Singleton<AndroidNotificationManager>
{
    const string LastIdKey = "AndroidNotificationManager_LastId";

    /// <summary>Stand-in only: the notifications scheduled and not cancelled (the device's list).</summary>
    public readonly List<LocalNotificationTemplate> Scheduled = new List<LocalNotificationTemplate>();

    public int ScheduleLocalNotification(string title, string message, int seconds)
    {
        int id = PlayerPrefs.GetInt(LastIdKey, 0) + 1;
        PlayerPrefs.SetInt(LastIdKey, id);
        var notification = new LocalNotificationTemplate { Id = id, Title = title, Message = message, FireDate = DateTime.Now.AddSeconds(seconds) };
        Scheduled.Add(notification);
        Debug.Log($"[AndroidNotificationManager] scheduled #{id} \"{title}\" at {notification.FireDate:yyyy-MM-dd HH:mm:ss}");
        return id;
    }

    public void CancelLocalNotification(int id, bool clearFromPrefs = true)
    {
        Scheduled.RemoveAll(n => n.Id == id);
    }

    public void CancelAllLocalNotifications()
    {
        Scheduled.Clear();
    }
}
