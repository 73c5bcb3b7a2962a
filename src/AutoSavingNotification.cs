/*
 * Keeps an Android local notification id in PlayerPrefs under SaveKey, so the notification can
 * still be cancelled after a restart. Create schedules the notification through
 * AndroidNotificationManager and stores the id it returns. The NotificationId getter loads the
 * stored id lazily. Delete cancels the notification when an id exists, then clears both the key
 * and the cached id.
 */
using SA.Common.Pattern;
using UnityEngine;

public class AutoSavingNotification
{
    public const int DAY_LONG_SECONDS = 1 * 24 * 60 * 60;
    public       string SaveKey;

    private int _notificationId = 0;

    public AutoSavingNotification(string saveKey)
    {
        Debug.Log("[AutoSavingTime] Create Event " + saveKey);
        SaveKey = saveKey;
    }

    /// записываем айди больше не будет создавать файл
    public int NotificationId
    {
        get
        {
            // Zero means nothing is cached, and IsLoaded also reads zero as no notification, so a
            // missing key keeps both at zero.
            if (_notificationId == 0)
            {
                if (PlayerPrefs.HasKey(SaveKey))
                    _notificationId = PlayerPrefs.GetInt(SaveKey);
            }

            return _notificationId;
        }

        set
        {
            _notificationId = value;
            PlayerPrefs.SetInt(SaveKey, value);
        }
    }

    public void Create(string title, string message, int seconds)
    {
        NotificationId = Singleton<AndroidNotificationManager>.Instance.ScheduleLocalNotification(title, message, seconds);
    }

    public bool IsLoaded
    {
        get
        {
            if (NotificationId == 0)
                return false;

            return true;
        }
    }

    public void Delete()
    {
        Debug.LogWarning("[TimeEvent] Timer Delete " + SaveKey);
        if (IsLoaded)
        {
            Singleton<AndroidNotificationManager>.Instance.CancelLocalNotification(NotificationId, true);
        }

        PlayerPrefs.DeleteKey(SaveKey);
        // Resetting the cache stops the getter from returning the cancelled id.
        _notificationId = 0;
    }
}
