using SA.Common.Pattern;
using UnityEngine;
using Object = UnityEngine.Object;

public class SavedNotification
{
    private string _key;
    private int    _notificationId = -1;


    public SavedNotification(string key, string title, string message, int seconds)
    {
        _key = key;
        #if !UNITY_EDITOR && UNITY_ANDROID
        Debug.LogError("[SavedNotification] Create");
        if (!Load())
            NotificationId = Singleton<AndroidNotificationManager>.Instance.ScheduleLocalNotification(title, message, seconds);
        #endif
    }

    int NotificationId
    {
        get
        {
            if (_notificationId < 0)
                _notificationId = PlayerPrefs.GetInt(_key, -1);
            return _notificationId;
        }
        set
        {
            PlayerPrefs.SetInt(_key, _notificationId = value);
        }
    }

    public bool Load()
    {
        return NotificationId >= 0;
    }
}
