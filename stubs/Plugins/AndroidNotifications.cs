// Stand-in for the Android Native plug-in's local notifications: each gets the next id (kept in PlayerPrefs, as the
// plug-in keeps it) and waits in the device's list until it is cancelled; the list is kept in PlayerPrefs too, so a
// notification outlives the run that scheduled it, as on a device.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LocalNotificationTemplate
{
    public int Id;
    public string Title;
    public DateTime FireDate;
}

public class AndroidNotificationManager : SA.Common.Pattern.Singleton<AndroidNotificationManager>
{
    const string LastIdKey = "AndroidNotificationManager_LastId";
    const string ScheduledKey = "AndroidNotificationManager_Scheduled";

    class ScheduledList { public List<LocalNotificationTemplate> Items = new List<LocalNotificationTemplate>(); }

    /// <summary>Stand-in only: the notifications scheduled and not cancelled (the device's list, read anew).</summary>
    public List<LocalNotificationTemplate> Scheduled => (JsonUtility.FromJson<ScheduledList>(PlayerPrefs.GetString(ScheduledKey)) ?? new ScheduledList()).Items;

    static void Keep(List<LocalNotificationTemplate> scheduled) =>
        PlayerPrefs.SetString(ScheduledKey, JsonUtility.ToJson(new ScheduledList { Items = scheduled }));

    public int ScheduleLocalNotification(string title, string message, int seconds)
    {
        int id = PlayerPrefs.GetInt(LastIdKey, 0) + 1;
        PlayerPrefs.SetInt(LastIdKey, id);
        var notification = new LocalNotificationTemplate { Id = id, Title = title, FireDate = DateTime.Now.AddSeconds(seconds) };
        var scheduled = Scheduled;
        scheduled.Add(notification);
        Keep(scheduled);
        Debug.Log($"[AndroidNotificationManager] scheduled #{id} \"{title}\" at {notification.FireDate:yyyy-MM-dd HH:mm:ss}");
        return id;
    }

    public void CancelLocalNotification(int id, bool clearFromPrefs = true)
    {
        Keep(Scheduled.FindAll(n => n.Id != id));
    }

    public void CancelAllLocalNotifications()
    {
        Keep(new List<LocalNotificationTemplate>());
    }
}
