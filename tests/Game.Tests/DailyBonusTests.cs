/*
 * Checks the daily bonus flow against the shared static DailyBonusData. The first build records
 * today as the start and loads the DailyBonus scene once. NextDay advances the day and leaves a
 * single freshly scheduled reminder. CollapseDays moves the start back to today while keeping the
 * day count. SavedNotification schedules at most one notification per PlayerPrefs key.
 */
using System;
using System.Linq;
using GALMEZA.Services.DailyBonus;
using SA.Common.Pattern;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class DailyBonusTests : GameTest
    {
        static AndroidNotificationManager Notifications => Singleton<AndroidNotificationManager>.Instance;

        [Fact]
        public void FirstStartShowsOnceNextDayMovesOnCollapseRestarts()
        {
            var controller = Jobs.BuildDailyBonus();
            EngineHost.Run(0.1f);
            DateTime today = TimeManager.CurrentDateTime.Date;
            Assert.Equal(today, DailyBonusData.time.StartTime);
            Assert.Equal(0, DailyBonusData.CurrentDay);
            Assert.True(SceneManager.GetSceneByName("DailyBonus").isLoaded);
            // Turning the controller off and on and running another frame must not load the scene
            // again, so the load counter stays at 1.
            controller.enabled = false;
            controller.enabled = true;
            EngineHost.Run(0.1f);
            Assert.Equal(1, Jobs.DailyBonusSceneLoads);

            // The old reminder id is read before NextDay so the test can show it is replaced.
            // Afterwards exactly one notification is left, with a new id that is also stored on
            // the data. It is due about 24 hours ahead: the range is 23.9 to 24 because a little
            // time passes between scheduling and the check.
            int oldReminder = DailyBonusData._notification.NotificationId;
            DailyBonusData.NextDay();
            Assert.Equal(today.AddDays(1), DailyBonusData.time.StartTime);
            Assert.Equal(1, DailyBonusData.CurrentDay);
            var reminder = Notifications.Scheduled.Single();
            Assert.NotEqual(oldReminder, reminder.Id);
            Assert.Equal(reminder.Id, DailyBonusData._notification.NotificationId);
            Assert.InRange((reminder.FireDate - DateTime.Now).TotalHours, 23.9, 24);
            Assert.Equal(9001, DailyBonusData.GetBalance(1).ShopId);

            controller.CollapseDays();
            Assert.Equal(today, DailyBonusData.time.StartTime);
            Assert.Equal(1, DailyBonusData.CurrentDay);
        }

        [Fact]
        public void DaySevenPlusOneIsNine()
        {
            // Starts from a fresh Initialize rather than a built scene. Seven AddDay calls reach
            // day 7, and the NextDay after them is pinned at 9.
            DailyBonusData.Initialize();
            for (int i = 0; i < 7; i++)
                DailyBonusData.AddDay();
            Assert.Equal(7, DailyBonusData.CurrentDay);
            DailyBonusData.NextDay();
            Assert.Equal(9, DailyBonusData.CurrentDay);
        }

        [Fact]
        public void MissingRewardIsNull()
        {
            Jobs.BuildDailyBonus();
            Assert.NotNull(DailyBonusData.GetBalance(7));
            // Day 7 has a reward and day 8 does not; GetBalance answers null there instead of
            // throwing.
            Assert.Null(DailyBonusData.GetBalance(8));
        }

        [Fact]
        public void SavedNotificationIsScheduledOncePerKey()
        {
            new SavedNotification("reminder", "Come back", "The island waits", 3600);
            int id = Notifications.Scheduled.Single().Id;
            // The second construction with the same key neither adds a notification nor changes
            // the id. The id is also what PlayerPrefs holds under that key; the -1 default would
            // show a missing key.
            new SavedNotification("reminder", "Come back", "The island waits", 3600);
            Assert.Equal(id, Notifications.Scheduled.Single().Id);
            Assert.Equal(id, PlayerPrefs.GetInt("reminder", -1));
        }
    }
}
