using System;

namespace GALMEZA.Services.Push.Behaviors
{
    /// <summary>
    /// Local notifications through the Android Native notification manager, out of the quiet hours.
    /// </summary>
    public sealed class AndroidPushService : ILocalPushService
    {
        public void CreatePush(string title, string msg, DateTime fireTime)
        {
            PushUtility.SetSilent(ref fireTime);
            int seconds = (int)Math.Ceiling((fireTime - DateTime.UtcNow).TotalSeconds);
            AndroidNotificationManager.Instance.ScheduleLocalNotification(title, msg, seconds);
        }

        public void CancelAllNotifications()
        {
            AndroidNotificationManager.Instance.CancelAllLocalNotifications();
        }
    }
}
