/*
 * Keeps a daily-bonus day counter and the start time of the bonus window, and opens the DailyBonus
 * scene additively when the bonus is due. On enable, the controller builds the saved state,
 * starting a day on first run, and then checks whether to show the bonus. NextDay moves the start
 * time to midnight of today plus delta, re-arms a one-day reminder and advances the counter.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using GALMEZA.Game;
using System;
using GALMEZA.Game.Shop;
using GALMEZA.Game.DataBase;
using System.Linq.Expressions;

namespace GALMEZA.Services.DailyBonus
{
    public class DailyBonusController : MonoBehaviour
    {
        const string SCENE_NAME = "DailyBonus";
        
        void OnEnable()
        {
            DailyBonusData.Initialize();
            CheckDailyBonusState();
        }

        void CheckDailyBonusState()
        {
            // The scene is loaded only when the saved time reports the bonus as started, and only
            // once; a scene that is already loaded is left alone.
            if (!DailyBonusData.IsNeedToShow) return;

            var scene = SceneManager.GetSceneByName(SCENE_NAME);

            if (!scene.isLoaded)
            {
                SceneManager.LoadScene(SCENE_NAME, LoadSceneMode.Additive);
            }
        }

        /// <summary>
        /// Editor menu action that restarts the window at today without advancing the day, then
        /// checks again so the scene can show.
        /// </summary>
        [ContextMenu("Collapse")]
        public void CollapseDays()
        {
            DailyBonusData.NextDay(0);
            CheckDailyBonusState();
        }
    }

    public static class DailyBonusData
    {
        const string CURRENT_DAY_PREFS_NAME = "drawer_yliad";
        const string SHOW_TIME = "wodniw_yliad";
        const string NOTIFICATION_KEY = "notification_yliad";

        public static AutoSavingNotification _notification = null;

        public const string balanceKey = "day";

        public static int CurrentDay
        {
            get
            {
                return SafePlayerPrefs.GetInt(CURRENT_DAY_PREFS_NAME, 0);
            }
            private set
            {
                // The old value is compared before writing, so OnShowStateChanged fires only when
                // the stored day really changes; writing the same value raises nothing.
                bool needUpdate = CurrentDay != value;
                Debug.Log(" Set Current Day: " + value);

                SafePlayerPrefs.SetInt(CURRENT_DAY_PREFS_NAME, value);

                if (needUpdate && OnShowStateChanged != null)
                    OnShowStateChanged();
            }
        }

        public static int WeekDay
        {
            get
            {
                // Position in an eight-day cycle, 0 to 7 for non-negative days.
                return CurrentDay % 8;
            }
        }

        public static event Action OnShowStateChanged;
        public static bool IsNeedToShow
        {
            get
            {
                return time.IsStarted;
            }
        }

        public static AutoSavingTime time = null;

        public static void Initialize()
        {
            time = new AutoSavingTime(SHOW_TIME);
            _notification = new AutoSavingNotification(NOTIFICATION_KEY);

            // With no saved start time, today becomes the start, and AddDay(0) leaves the counter
            // unchanged.
            if (!time.IsLoaded)
            {
                NextDay(0); //Set new day
            }
        }

        public static void NextDay(int delta = 1)
        {
            DateTime date = TimeManager.CurrentDateTime;

            // The time of day is dropped, so delta 1 at any hour of the 5th gives midnight of the
            // 6th.
            time.StartTime = new DateTime(date.Year, date.Month, date.Day).AddDays(delta);

            // Deleted before creating, so only one reminder is pending, a day from now.
            _notification.Delete();
            _notification.Create(title: "Take your gift!",
                                 message: "There is something interesting for You!",
                                 seconds: AutoSavingNotification.DAY_LONG_SECONDS);

            AddDay(delta);
        }

        public static void AddDay(int delta = 1)
        {
            // At WeekDay 7 a forward step is added twice: CurrentDay 7 with delta 1 becomes 8,
            // then 9, so WeekDay goes from 7 to 1.
            if(delta > 0 && WeekDay == 7)
            {
                CurrentDay += delta;
            }

            CurrentDay += delta;
        }

        public static ShopBalance GetBalance(int day)
        {
            // Reward rows use ShopId 9000 plus the day, so day 3 looks up 9003; a missing row is
            // logged and returned as null.
            ShopBalance balance = DataBaseManager.BalanceDataBase.GetRecord<ShopBalance, ShopBalance>(x => x.ShopId == 9000 + day);
            if (balance == null)
            {
                Debug.LogWarning("Rewards Balance Not Found. day: " + day);
            }
            return balance;
        }
    }
}
