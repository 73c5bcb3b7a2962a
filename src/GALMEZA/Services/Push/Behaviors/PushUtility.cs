/*
 * Moves a push fire time out of the quiet hours, 23:00 to 10:00 local time, and returns it as UTC.
 */
using UnityEngine;

namespace GALMEZA.Services.Push.Behaviors
{
    public static class PushUtility
    {
        public static void SetSilent(ref System.DateTime fireTime)
        {
            System.DateTime end = System.DateTime.Today.AddHours(23); // moghe shab
            System.DateTime start = System.DateTime.Today.AddHours(10); // sobh zoo

            System.DateTime nextDayStart = start.AddDays(1);
            System.DateTime f = fireTime.ToLocalTime();

            // A local time of 23:30 moves to 10:00 tomorrow, and 08:00 today moves to 10:00 today.
            if (f.CompareTo(end) > 0 && f.CompareTo(nextDayStart) < 0)
            {
                f = nextDayStart;
            }

            if(f.CompareTo(start) < 0)
            {
                f = start;
            }

            fireTime = f.ToUniversalTime();
        }
    }
}
